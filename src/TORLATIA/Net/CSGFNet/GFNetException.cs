using System;

namespace TORLATIA.Net.CSGFNet
{
    /// <summary>
    /// オレオレゲートウェイに関する例外．
    /// </summary>
    public class GFNetException : System.Exception {
		/// <summary>
		/// 例外メッセージを設定するコンストラクタ
		/// </summary>
		/// <param name="s">例外メッセージ</param>
        public GFNetException(String s) : base(s) { }

		/// <summary>
		/// 例外オブジェクトと例外メッセージを設定するコンストラクタ
		/// </summary>
		/// <param name="s">例外メッセージ</param>
		/// <param name="e">例外オブジェクト</param>
        public GFNetException(String s, Exception e) : base(s, e) { }
    }

}
