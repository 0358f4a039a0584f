/*
 * Subclasses put their work in Run; Start runs it on a new thread, and Join blocks until that
 * thread finishes.
 */
using System.Threading;
namespace TORLATIA.Util
{
    public abstract class ThreadWrapper
    {
        private Thread thr;

        public abstract void Run();

        protected ThreadWrapper()
        {
        }
        public void Start()
        {
            // Each Start creates a new thread and overwrites thr, so Join waits only for the
            // latest one; calling Join before any Start fails because thr is still null.
            thr = new Thread(new ThreadStart(Run));
            thr.Start();
        }
        public void Join()
        {
            thr.Join();
        }
    }
    
}
