/*
 * A fixed set of three JSON node kinds. The constructor is private and the only instances are
 * VALUE, OBJECT and ARRAY, so kinds can be compared by reference. ToString names the instance, and
 * none of the three reaches its throwing branch.
 */
using System;

namespace TORLATIA.Net.JsonBase
{
    /// <summary>
    /// Jsonで取り扱うオブジェクトクラス．
    /// </summary>
    public class JsonType
    {
        private const int TYPE_VALUE = 1;
        private const int TYPE_OBJECT = 2;
        private const int TYPE_ARRAY = 3;
        
        public static readonly JsonType VALUE = new JsonType(TYPE_VALUE);
        public static readonly JsonType OBJECT = new JsonType(TYPE_OBJECT);
        public static readonly JsonType ARRAY = new JsonType(TYPE_ARRAY);
        
        private int type;
        
        private JsonType(int type) {
            this.type = type;
        }
        
        public override string ToString()
        {
            switch (type) {
                case TYPE_VALUE:
                    return "JsonType.VALUE";
                case TYPE_OBJECT:
                    return "JsonType.OBJECT";
                case TYPE_ARRAY:
                    return "JsonType.ARRAY";
                default:
                    throw new JsonException("unknown Json Type : " + type);
            }
        }
    }
}
