using System;

namespace TORLATIA.Net.CSGFNet
{
    /// <summary>
    /// オレオレッゲートウェイのタイムアウトに関する例外クラス．
    /// </summary>
	public class GFNetTimeoutException : GFNetException
    {
		/// <summary>
		/// 例外メッセージを設定するコンストラクタ
		/// </summary>
		/// <param name="s">例外メッセージ</param>
        public GFNetTimeoutException(String s) : base(s){}

		/// <summary>
		/// 例外オブジェクトと例外メッセージを設定するコンストラクタ
		/// </summary>
		/// <param name="s">例外メッセージ</param>
		/// <param name="e">例外オブジェクト．
		/// </param>
		public GFNetTimeoutException(String s, Exception e) : base(s,e){}
    }
}
