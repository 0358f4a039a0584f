using System;

namespace TORLATIA.Net.CSGFNet
{
    /// <summary>
    /// The kind of network a GFNet speaks; its name is sent to the balancer as the protocol.
    /// </summary>
    public class GFNetType
    {
        public static readonly GFNetType CLS = new GFNetType("CLS", () => new GFNetCLS());

        private readonly String stype;
        private readonly Func<GFNet> factory;

        private GFNetType(String stype, Func<GFNet> factory)
        {
            this.stype = stype;
            this.factory = factory;
        }

        public GFNet Instantiate()
        {
            return factory();
        }

        public String GetSType()
        {
            return stype;
        }
    }
}
