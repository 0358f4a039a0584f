/*
 * Builds, encodes and decodes packets of a gateway protocol: a one-byte kind, two serial fields
 * and a body-length field, then a JSON body. The constructor turns a Json body into bytes and can
 * wrap it as zipped, encrypted, or zipped-then-encrypted text inside a one-key JSON object.
 * Serialize lays out the header and those bytes. Receive reads the fixed 38-byte header through
 * Deserialize, reads exactly blen more bytes, and hands them to BuildBody, which removes the
 * wrappers in reverse order and reparses the inner JSON. Encryption and decryption both take the
 * packet's pser, so pser must be set before a body is built or unwrapped.
 */
using System;
using System.Text;
using System.IO;

using TORLATIA.Net.JsonBase;
using TORLATIA.Util;

namespace TORLATIA.Net.CSGFNet
{
    /// <summary>
    /// オレオレゲートウェイプロトコルのパケットを表現するクラス．
    /// </summary>
    public class GFPacket : IComparable
    {
        /// <summary>
        /// 接続要求パケットの種別文字．
        /// </summary>
        public const char GFN_PKT_CONN = 'C';

        /// <summary>
        /// 接続受諾パケットの種別文字．
        /// </summary>
        public const char GFN_PKT_ACCEPT = 'D';

        /// <summary>
        /// イベントパケットの種別文字．
        /// </summary>
        public const char GFN_PKT_EVENT = 'E';

        /// <summary>
        /// リクエストパケットの種別文字．
        /// </summary>
        public const char GFN_PKT_REQUEST = 'R';

        /// <summary>
        /// レスポンスパケットの種別文字．
        /// </summary>
        public const char GFN_PKT_RESPONSE = 'S';
        
        /// <summary>
        /// リセンド要求パケットの種別文字．
        /// </summary>
        public const char GFN_PKT_RESENDRQ = 'T';
        
        /// <summary>
        /// アクセス確認パケットの種別文字．
        /// </summary>
        public const char GFN_PKT_CHECK = 'H';

        /// <summary>
        /// 切断要求パケットの種別文字．
        /// </summary>
        public const char GFN_PKT_CLOSE = 'Q';

        // ヘッダのシリアル番号フィールドの長さ ＋ ボディのパケット長フィールドの長さ．
        private const int GFN_HDR_SERNO = 16;
        /// <summary>
        /// Width of the body-length field. With the kind byte and two 16-wide serial fields it
        /// gives the header size, 1 + 16 + 16 + 5 = 38, which is how many bytes Receive reads
        /// before it knows the body length.
        /// </summary>
        private const int GFN_HDR_BODY = 5;

        // ヘッダ長．
        private const int GFN_HDR_SIZE = 38;

        // パケットの種別．
        private char pkind;

        // パケットのシリアル番号．
        private long pser;

        // 応答パケットのシリアル番号．
        private long rser;
        
		// セッションキー
		private long sessKey;
		
        // JSON オブジェクト．
        private Json jsn;

        // ボディ文字列の byte 配列長．
        private int blen;

        // ボディ文字列の byte 配列．
        private byte[] body;

        /// <summary>
        /// コンストラクタ．
        /// </summary>
        /// <param name="pkind">パケットの種別．
        /// <code>
        /// GFN_PKT_CONN, GFN_PKT_ACCEPT, GFN_PKT_EVENT,
        /// GFN_PKT_REQUEST, GFN_PKT_RESPONSE,
        /// GFN_PKT_RESENDRQ, GFN_PKT_CHECK, GFN_PKT_CLOSE
        /// </code>
        /// の何れか．
        /// </param>
        /// <param name="pser">シリアル番号．</param>
        /// <param name="rser">応答パケットのシリアル番号．</param>
        /// <param name="jsn">ボディ部の JSON オブジェクト．</param>
        /// <param name="isEnc">暗号化するかどうか．</param>
        /// <param name="isDebug">デバッグ情報の出力．</param>
        /// <param name="isZip">圧縮情報の出力．</param>
        /// <param name="isEncZip">暗号化と圧縮情報の出力．</param>
        public GFPacket(char pkind, long pser, long rser,
                        Json jsn, bool isEnc, bool isDebug,bool isZip,bool isEncZip)
            : this(pkind, pser, rser, jsn, isEnc, isDebug, isZip, isEncZip, 0) { }

        /// <summary>
        /// コンストラクタ．
        /// </summary>
        /// <param name="pkind">パケットの種別．
        /// <code>
        /// GFN_PKT_CONN, GFN_PKT_ACCEPT, GFN_PKT_EVENT,
        /// GFN_PKT_REQUEST, GFN_PKT_RESPONSE,
        /// GFN_PKT_RESENDRQ, GFN_PKT_CHECK, GFN_PKT_CLOSE
        /// </code>
        /// の何れか．</param>
        /// <param name="pser">シリアル番号．</param>
        /// <param name="rser">応答パケットのシリアル番号．</param>
        /// <param name="jsn">ボディ部の JSON オブジェクト．</param>
        /// <param name="isEnc">暗号化するかどうか．</param>
        /// <param name="isDebug">デバッグ情報の出力．</param>
        /// <param name="isZip">圧縮情報の出力．</param>
        /// <param name="isEncZip">暗号化と圧縮情報の出力．</param>
		/// <param name="sessKey">セッションキー（非負整数）．</param>
        public GFPacket(char pkind, long pser, long rser,
                        Json jsn, bool isEnc, bool isDebug, bool isZip, bool isEncZip, long sessKey) {
            // Header fields are stored first because the debug output below calls Serialize, which
            // needs pkind, pser, rser, sessKey and the current body and blen.
            this.pkind = pkind;
            this.pser = pser;
            this.rser = rser;
            this.jsn = jsn;
            this.sessKey = sessKey;

            // bodyStr holds the text that gets wrapped in turn; each wrapping step replaces it
            // with the JSON text of a new single-key object.
            String bodyStr = null;
            try {
                // A null jsn leaves bodyStr null, so no body is built and blen stays 0, and
                // Serialize then writes only a header.
                if (jsn != null) {
                    bodyStr = jsn.ToJsonString();
				}
                // In debug mode the plain JSON is encoded here first, so a packet without zip or
                // encryption already has its body and the final branch does not encode it again.
                if (isDebug) {
                    if (bodyStr != null) {
                        this.body = charset.GetBytes(bodyStr);
                        this.blen = this.body.Length;
                    } else {
                        this.blen = 0;
                        this.body = null;
                    }
                }
                if (jsn != null) {
                    // Zip-plus-encrypt takes precedence: isZip and isEnc are not looked at when
                    // isEncZip is true.
                    if (isEncZip) {
                        //合体する
                        //暗号化された圧縮Jsonに変化させる．
                        byte[] zippedByte = Zipper.Encode(bodyStr,charset);
                        // The compressed bytes are encrypted with pser passed along; BuildBody
                        // decrypts with the pser read from the header, so both ends must see the
                        // same serial.
                        String bodyStr2= Encryptor.EncryptB64(zippedByte,pser); 
                        JsonObject json2=new JsonObject();
                        json2.Put("encZipStr",bodyStr2);
                        bodyStr=json2.ToJsonString();
                        // From here body and blen describe the wrapper object holding encZipStr,
                        // not the original JSON.
                        this.body = charset.GetBytes(bodyStr);
                        this.blen = this.body.Length;                        
                        if (isDebug) {
                            try {
                                // Serialize runs on the half-built packet to print what will be
                                // sent; a failure in the debug print is ignored.
                                Console.WriteLine("send encrypted zip...[" + charset.GetString(Serialize()) + "]");
                            } catch (Exception) {}
                        }
                        
                        
                    } else {
                        // Compression is applied before encryption, so with both isZip and isEnc
                        // the wire body is an encStr object whose decrypted text is a zipStr
                        // object; BuildBody undoes them in the opposite order.
                        if (isZip) {
                            //圧縮Jsonに変換させる．
                            String bodyStr2=Zipper.EncodeB64(bodyStr,charset);
                            JsonObject json2=new JsonObject();
                            json2.Put("zipStr",bodyStr2);
                            bodyStr=json2.ToJsonString();
                            this.body = charset.GetBytes(bodyStr);
                            this.blen = this.body.Length;
                            if (isDebug) {
                                try {
                                    Console.WriteLine("send zipped...[" + charset.GetString(Serialize()) + "]");
                                } catch (Exception) {}
                            }
                        }
                        // Encrypts whatever bodyStr currently holds, which after the zip step is
                        // the zipStr wrapper rather than the original JSON.
                        if (isEnc) {
                            //暗号化する．
                            String bodyStr2=Encryptor.EncryptB64(charset.GetBytes(bodyStr), pser);
                            JsonObject json2=new JsonObject();
                            json2.Put("encStr",bodyStr2);
                            bodyStr=json2.ToJsonString();
                            this.body = charset.GetBytes(bodyStr);
                            this.blen = this.body.Length;
                            if (isDebug) {
                                try {
                                    Console.WriteLine("send encrypted...[" + charset.GetString(Serialize()) + "]");
                                } catch (Exception) {}
                            }
                        } else {
                            // body is already set when the zip step or the debug step produced it;
                            // only when neither did is the plain JSON encoded here.
                            if (body == null) {
                                this.body = charset.GetBytes(bodyStr);
                                this.blen = this.body.Length;
                            }
                        }
                    }
				}
            } catch (Exception ex) {
                // Every exception raised while building, including ones from Zipper or Encryptor,
                // is reported with this charset message and the cause attached.
                throw new GFNetException("unsupported charset: " + charset,	ex);                
            }
        }

        /// <summary>
        /// 非公開のデフォルトコンストラクタ．
        /// </summary>
        protected GFPacket() {}

        /// <summary>
        /// A sessKey of 0 makes Serialize write a single 16-wide pser field; any other value splits
        /// that space into an 8-wide session key and an 8-wide pser.
        /// </summary>
        public long GetSessKey () {
		  return sessKey;
		}
		
		/// <summary>
		/// Changing the key after construction changes only the header layout that Serialize
		/// chooses; the body has already been built.
		/// </summary>
		public void SetSessKey (long sessKey) {
		  this.sessKey = sessKey;
		}
		
        /// <summary>
        /// パケットをシリアライズする．
        /// </summary>
        /// <returns>シリアライズされた byte 配列．</returns>
        public byte[] Serialize() {
            // Header layout with sessKey 0 is kind(1) pser(16) rser(16) blen(5); with a session
            // key it is kind(1) sessKey(8) pser(8) rser(16) blen(5). Both add up to 38.
            try {
                MemoryStream baos = new MemoryStream();

                // ヘッダを構築する．
                baos.WriteByte((byte) pkind);
				// The test is against zero only, so a negative key also selects the split layout.
				if (sessKey == 0) {
				  // sessKey が 0 のときは互換性が保たれる．
				  StrUtils.Write(baos, StrUtils.ToHexBytes(pser, GFN_HDR_SERNO));
				} else {
				  // sessKey が 0 以外のときは sessKey + pser．
				  StrUtils.Write(baos, StrUtils.ToHexBytes(sessKey, 8));
				  // In the split layout pser has only 8 positions; Deserialize with hasSessKey
				  // true reads the same two 8-wide fields back.
				  StrUtils.Write(baos, StrUtils.ToHexBytes(pser, 8));
				}
                StrUtils.Write(baos, StrUtils.ToHexBytes(rser, GFN_HDR_SERNO));
                // blen is the byte length of the final, wrapped body, so the receiver can read
                // exactly that many bytes after the header.
                StrUtils.Write(baos, StrUtils.ToHexBytes(blen, GFN_HDR_BODY));

                // ボディを構築する．
                if (blen > 0 && body != null) {
                    StrUtils.Write(baos, body);
                }
                return baos.ToArray();
            } catch (Exception ex) {
                // Stream and conversion errors surface as GFNetException, so callers catch a
                // single type.
                throw new GFNetException("write failed.", ex);
            }
        }

        // パケットをデシリアライズして自分自身の属性を設定する．
        private static void BuildBody(GFPacket pkt, byte[] body, int offset, int len, bool isEnc, bool isDebug,bool isZip,bool isEncZip) {
            // Decodes len bytes at offset as text and parses them. The wrapper keys are then
            // looked up on the result, which must be a JsonObject; otherwise the cast fails and is
            // reported as a parse failure.
            try {
                String s = charset.GetString(body, offset, len);
                pkt.jsn = Json.Parse(s);
                
                //暗号化式圧縮をはずす
                if(isEncZip) {
                    // A missing encZipStr key leaves jsn as parsed and body unchanged, so an
                    // unwrapped body is accepted even with isEncZip set.
                    String bodyStr=((JsonObject)pkt.jsn).GetString("encZipStr");
                    if(bodyStr!=null) {                    
                        if (isDebug) {
                            try {
                                // For the debug print, body is first set to the received wire
                                // text, so the printed packet shows what arrived before
                                // decryption.
                                pkt.body = charset.GetBytes(s);
                                pkt.blen = pkt.body.Length;                            
                                Console.WriteLine("recv encrypted zip...[" + charset.GetString(pkt.Serialize()) + "]",pkt);
                            } catch (Exception) {}
                        }
                        
                        // Decryption uses pkt.pser, which Deserialize or Receive must already have
                        // read from the header.
                        byte[] zippedByte=Encryptor.DecryptB64(bodyStr, pkt.pser);
                        pkt.body=Zipper.Decode(zippedByte);
                        pkt.blen = pkt.body.Length;
                        // After unwrapping, body holds the decompressed plain JSON bytes and jsn
                        // is parsed from them.
                        pkt.jsn=Json.Parse(charset.GetString(pkt.body));                    
                    }
                } else {    
                    //暗号化をはずす
                    String bodyStr;
                    if (isEnc) {
                        //Json内に暗号化した情報が入っているときは、暗号化文字を取り出す．
                        bodyStr=((JsonObject)pkt.jsn).GetString("encStr");
                        if (bodyStr!=null) {
                            if (isDebug) {
                                try {
                                    pkt.body = charset.GetBytes(s);
                                    pkt.blen = pkt.body.Length;                            
                                    Console.WriteLine("recv encrypted...[" + charset.GetString(pkt.Serialize()) + "]");
                                } catch (Exception) {}
                            }
                            pkt.body = Encryptor.DecryptB64(bodyStr, pkt.pser);                    
                            pkt.blen = pkt.body.Length;
                            // The decrypted text may itself be a zipStr wrapper, which the step
                            // below removes.
                            pkt.jsn=JsonParser.Parse(charset.GetString(pkt.body));
                        }
                    } else {
                        // Without encryption, body is set to the received text encoded again, and
                        // the zip step may replace it.
                        pkt.body = charset.GetBytes(s);
                        pkt.blen = pkt.body.Length;
                    }
                    
                    //圧縮を取り外す
                    bool zipSw = isZip;
                    bodyStr=((JsonObject)pkt.jsn).GetString("zipStr");
                    if (bodyStr!=null) {
                        zipSw=true;                      
                    }
                    if (zipSw && bodyStr!=null) {    
                        if (isDebug) {
                            try {
                                Console.WriteLine("recv zipped...[" + charset.GetString(pkt.Serialize()) + "]");
                            } catch (Exception) {}
                        }                
                        // Decompresses the text into body, so body ends up as the plain JSON bytes
                        // and blen as their length.
                        pkt.body = Zipper.DecodeB64(bodyStr);                    
                        pkt.blen = pkt.body.Length;
                        pkt.jsn=JsonParser.Parse(charset.GetString(pkt.body));
                    }
                }
                
                // The final debug print shows the packet with its fully unwrapped body.
                if (isDebug) {
                    try {
                        Console.WriteLine("recving...[" + charset.GetString(pkt.Serialize()) + "]");
                    } catch (Exception) {}
                }
            } catch (Exception ex) {
                throw new GFNetException("JSON parse failed.", ex);
            }
        }

        /// <summary>
        /// byte 配列を自パケットにデシリアライズする．
        /// </summary>
        /// <param name="inp">byte 配列．</param>
        /// <param name="nobody">ボディを解析しない場合，真．</param>
        /// <param name="isEnc">暗号化されている場合，真．</param>
        /// <param name="isDebug">デバッグ表示している場合，真．</param>
        /// <param name="isZip">圧縮されている場合，真．</param>
        /// <param name="isEncZip">暗号化式かつ圧縮されている場合，真．</param>
        /// <param name="hasSessKey"> false の場合、セッションキーを持たない．
        /// true の場合、セッションキーを持つフォーマットのものを受信する。</param>
		/// <returns>デシリアライズされたパケット．</returns>
        public static GFPacket Deserialize(byte[] inp, bool nobody, bool isEnc, bool isDebug, bool isZip, bool isEncZip,
			bool hasSessKey) {
            // idx walks the header in the order Serialize wrote it; pser must be set here before
            // BuildBody because decryption depends on it.
            int idx = 0;
            GFPacket pkt = new GFPacket();
            pkt.pkind = (char) inp[idx++];
			// hasSessKey must match the sender's layout: the 16 positions after the kind byte are
			// read either as one pser or as an 8-wide session key plus an 8-wide pser.
			if (hasSessKey) {
			  pkt.sessKey = StrUtils.HexToLong(inp, idx, 8);
			  idx += 8;
			  pkt.pser = StrUtils.HexToLong(inp, idx, 8);
			  idx += 8;
			} else {
			  pkt.pser = StrUtils.HexToLong(inp, idx, GFN_HDR_SERNO);
			  idx += GFN_HDR_SERNO;
			}
            pkt.rser = StrUtils.HexToLong(inp, idx, GFN_HDR_SERNO);
            idx += GFN_HDR_SERNO;
            // After the three header fields idx is 38, the start of the body.
            pkt.blen = (int) StrUtils.HexToLong(inp, idx, GFN_HDR_BODY);
            idx += GFN_HDR_BODY;
            // The body is built only when the buffer holds all blen bytes. Example: Receive passes
            // just the 38 header bytes with blen 120; 38 >= 158 is false, so the body is skipped.
            if (pkt.blen > 0 && inp.Length >= idx + pkt.blen) {
                BuildBody(pkt, inp, idx, pkt.blen, isEnc, isDebug, isZip, isEncZip);
            } else {
                // With nobody false a short buffer is an error; with nobody true the header-only
                // packet is returned with jsn and body left null.
                if (!nobody && pkt.blen > 0) {
                    // データの長さが不足していたら例外発生．
                    throw new GFNetException("received data truncated.");
                } else {
                    if (pkt.blen == 0 && isDebug) {
                        try {
                            Console.WriteLine("recving...[" + charset.GetString(pkt.Serialize()) + "]");
                        } catch (Exception) {}
                    }
                }
            }
            return pkt;
        }

        /// <summary>
        /// ソケットに送信する．
        /// </summary>
        /// <param name="s">ストリーム．</param>
        /// <param name="timeout">送信のタイムアウト時間．</param>
        public void Send(Stream s, int timeout) {
            try {
                // The whole packet is serialized first and then written in a single call.
                byte[] b = this.Serialize();
                StrUtils.Write(s, b);
            } catch (GFNetException ex) {
                // A GFNetException from Serialize is thrown again as it is; only other failures
                // are wrapped.
                throw ex;
            } catch (Exception ex) {
                throw new GFNetException("send packet failed.", ex);
            }
        }

        /// <summary>
        /// ソケットから受信する．
        /// </summary>
        /// <param name="s">ストリーム．</param>
        /// <param name="timeout">受信のタイムアウト値．</param>
        /// <param name="owner">このパケットの所有者，通常はセッションオブジェクトが充てられる．</param>
        /// <param name="isEnc">暗号化されている場合，真．</param>
        /// <param name="isDebug">デバッグ表示している場合，真．</param>
        /// <param name="isZip">圧縮されている場合，真．</param>
        /// <param name="isEncZip">暗号化式かつ圧縮されている場合，真．</param>
        /// <returns>このメソッドで作成されたパケット．</returns>
        public static GFPacket Receive(Stream s, long timeout, Object owner, bool isEnc, bool isDebug,bool isZip,bool isEncZip) {
            // Start time, in milliseconds, used on failure to decide whether the timeout had been
            // reached.
            long t0 = Environment.TickCount;
            try {
                GFPacket cond = null;
                // Exactly the 38-byte header is read first, because blen is not known until it is
                // parsed.
                byte[] buf = new byte[GFN_HDR_SIZE];
                StrUtils.Read(s, buf);
                // nobody is true, so the header alone is accepted; with blen > 0 the 38-byte
                // buffer never passes the length check, so no body is built in this call. The
                // header is parsed in the layout without a session key.
                cond = GFPacket.Deserialize(buf, true, true, isDebug, isZip, isEncZip,false);
                byte[] b = null;
                if (cond.blen > 0) {
                    b = new byte[cond.blen];
                    // Reads exactly blen more bytes and unwraps them with the caller's flags.
                    StrUtils.Read(s, b);
                    BuildBody(cond, b, 0, cond.blen, isEnc, isDebug,isZip,isEncZip);
                    // 復号されたボディはそのまま残す．
                    if (cond.body == null) {
                        cond.body = b;
                    }
                }
                return cond;
            } catch (GFNetException ex) {
                throw ex;
            } catch (Exception ex) {
                // A failure other than GFNetException is reported as a timeout once the time limit
                // has passed. Example: with timeout 5000, a read failing after 5200 ms gives
                // GFNetTimeoutException, and one failing after 100 ms gives GFNetException.
                long t1 = Environment.TickCount;
                if (t1 - t0 >= timeout) {
                    throw new GFNetTimeoutException("recv timeout.", ex);
                } else {
                    throw new GFNetException("receive packet failed.", ex);
                }
            }
        }

        /// <summary>
        /// パケット種別を返す．
        /// </summary>
        /// <returns>パケット種別．
        /// <code>
        /// GFN_PKT_CONN, GFN_PKT_ACCEPT, GFN_PKT_EVENT,
        /// GFN_PKT_REQUEST, GFN_PKT_RESPONSE,
        /// GFN_PKT_RESENDRQ, GFN_PKT_CHECK, GFN_PKT_CLOSE
        /// </code>
        /// の何れか．
        /// </returns>
        public char GetPkind() {
            return pkind;
        }

        /// <summary>
        /// シリアル番号を返す．
        /// </summary>
        /// <returns>シリアル番号</returns>
        public long GetPser() {
            return pser;
        }

        /// <summary>
        /// 応答パケットのシリアル番号を返す．
        /// </summary>
        /// <returns>応答パケットのシリアル番号．</returns>
        public long GetRser() {
            return rser;
        }

        /// <summary>
        /// ボディ部の JSON オブジェクトを返す．
        /// </summary>
        /// <returns>ボディ部の JSON オブジェクト．</returns>
        public Json GetJsn() {
            return jsn;
        }

        /// <summary>
        /// ボディ部の byte 配列を返す．
        /// </summary>
        /// <returns>ボディ部の byte 配列．</returns>
        public byte[] GetBody() {
            return body;
        }

        /// <summary>
        /// 比較する．
        /// </summary>
        /// <param name="o">比較されるオブジェクト．</param>
        /// <returns>比較結果．負，０，正．</returns>
        public int CompareTo(Object o) {
            // o must be a GFPacket; any other type throws InvalidCastException.
            GFPacket pkt = (GFPacket) o;
            long d= GetPser() - pkt.GetPser();
            // Within the bound the result has the sign of this.pser minus o.pser; beyond it in
            // either direction the operands are swapped, which reverses the order for very distant
            // serials. The long difference is narrowed to int.
            if (d < -4294967040L || d > 4294967040L) {
                return (int)(pkt.GetPser() - GetPser());
            } else {
                return (int) (GetPser() - pkt.GetPser());
            }
        }

        // デフォルトの文字エンコード．
        private static Encoding charset = GFNet.NETCHARSET;
    }

}
