/// <summary>
/// Receives the action codes a popup's buttons or timer report.
/// </summary>
public interface PopupListener
{
    void Notify(int type);
}
