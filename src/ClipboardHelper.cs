/*
 * Reads and writes the system clipboard through reflection on GUIUtility's non-public static
 * systemCopyBuffer property. GetSystemCopyBufferProperty looks up the PropertyInfo once and caches
 * it. The clipBoard getter and setter both go through it, so a failed lookup surfaces as an
 * exception on every access.
 */
using UnityEngine;
using System.Reflection;

public class ClipboardHelper
{
    /// <summary>
    /// Cache filled on the first successful lookup; while it stays null, each call repeats the
    /// reflection lookup.
    /// </summary>
    static PropertyInfo m_systemCopyBufferProperty = null;
    static PropertyInfo GetSystemCopyBufferProperty()
    {
        if (m_systemCopyBufferProperty == null)
        {
            System.Type T = typeof(GUIUtility);
            m_systemCopyBufferProperty = T.GetProperty("systemCopyBuffer", BindingFlags.Static | BindingFlags.NonPublic);

            if (m_systemCopyBufferProperty == null)
                throw new System.Exception("Can't access internal member 'GUIUtility.systemCopyBuffer' it may have been removed / renamed");
        }

        return m_systemCopyBufferProperty;
    }

    public static string clipBoard
    {
        get
        {
            PropertyInfo P = GetSystemCopyBufferProperty();
            // The target is null because the property is static.
            return (string)P.GetValue(null, null);
        }
        set
        {
            PropertyInfo P = GetSystemCopyBufferProperty();
            P.SetValue(null, value, null);
        }
    }
}
