/*
 * Keeps one static counter shared by all instances; each new instance resets it to zero.
 */
namespace SELVETIX
{
    public class GCcounter
    {
        public static long Count;

        public GCcounter()
        {
            Count = 0;
        }

        ~GCcounter()
        {
        }
    }
}
