/*
 * Hashes a string's UTF-8 bytes, or raw bytes, with MD5 and returns the digest as text.
 */
using System.Security.Cryptography;
using System.Text;

namespace Crypt
{
	/// <summary>
	/// MD5クラス
	/// </summary>
	public static class MD5
	{
		/////////////////////////////////////////////////////
		//
		// Public methods
		//
		/////////////////////////////////////////////////////

		//文字列をハッシュ化する
		public static string Hash(string str)
		{
			return Hash(Encoding.UTF8.GetBytes(str));
		}

		//Byte配列をハッシュ化する
		public static string Hash(byte[] data)
		{
			//MD5CryptoServiceProviderオブジェクトを作成
			byte[] bs = null;
			
			using(MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
			{
				//byte配列をハッシュ値を求める
				bs = md5.ComputeHash(data);
			}
		
			//結果を16進文字列に変換
			var result = new StringBuilder();

			foreach(var b in bs)
			{
				// "x2" writes two lowercase hex digits per byte, so the 16-byte digest becomes a
				// 32-character string.
				result.Append(b.ToString("x2"));
			}
			
			return result.ToString();
		}
	}
}
