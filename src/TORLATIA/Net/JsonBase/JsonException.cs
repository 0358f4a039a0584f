using System;

namespace TORLATIA.Net.JsonBase
{
    /// <summary>
    /// Jsonにかかわる例外をあらわすクラス．
    /// </summary>
    public class JsonException : Exception
    {
        /// <summary>
        /// 例外のメッセージを表す引数付コンストラクタ．
        /// </summary>
        /// <param name="msg">発生した例外を表すメッセージ</param>
        public JsonException(String msg)
            : base(msg)
        {
        }
        
        /// <summary>
        /// 例外と例外のメッセージ引数付のコンストラクタ．
        /// </summary>
        /// <param name="msg">発生した例外を表すメッセージ</param>
        /// <param name="e">原因となった例外</param>
        public JsonException(String msg, Exception e)
            : base(msg, e)
        {
        }
    }
}
