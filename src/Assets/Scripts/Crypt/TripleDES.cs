/*
 * Encrypts and decrypts bytes with Triple DES. Both the key and the IV are derived from one
 * string, so data only decrypts with the same string that encrypted it.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Crypt
{
	public class TripleDES
	{
		/////////////////////////////////////////////////////
		//
		// Callbacks/Public/private methods
		//
		/////////////////////////////////////////////////////

		// 暗号化
		public static byte[] Encrypt(string key, string source)
		{
			return Encrypt(key, Encoding.UTF8.GetBytes(source));
		}

		// 暗号化
		public static byte[] Encrypt(string key, byte[] sources)
		{
			byte[] buffer = null;

			using(var provider = new TripleDESCryptoServiceProvider())
			{
				// The provider's default key and IV lengths set how many bytes GenerateKey
				// produces.
				provider.Key = GenerateKey(key, provider.Key.Length);
				provider.IV = GenerateKey(key, provider.IV.Length);

				//暗号化のためにメモリストリームの内容を変更
				using(var msEncrypt = new MemoryStream())
				{
					using(var cs = new CryptoStream(msEncrypt,
						provider.CreateEncryptor(), CryptoStreamMode.Write))
					{
						cs.Write(sources, 0, sources.Length);
					}

					// The array is taken only after the CryptoStream is disposed, which writes the
					// final padded block.
					buffer = msEncrypt.ToArray();
				}
			}

			return buffer;
		}

		// 復号化
		public static byte[] Decrypt(string key, byte[] sources)
		{
			byte[] buffer = null;

			using(var stream = new MemoryStream(sources))
			{
				buffer = Decrypt(key, stream);
			}

			return buffer;
		}

		// 復号化
		public static byte[] Decrypt(string key, Stream sourceStream)
		{
			byte[] buffer = null;

			using(var provider = new TripleDESCryptoServiceProvider())
			{
				provider.Key = GenerateKey(key, provider.Key.Length);
				provider.IV = GenerateKey(key, provider.IV.Length);

				using(var cs = new CryptoStream(sourceStream,
					provider.CreateDecryptor(), CryptoStreamMode.Read))
				{
					using(var reader = new BinaryReader(cs))
					{
						// The decrypted length can never exceed the ciphertext length, so reading
						// up to sourceStream.Length gets everything. ReadBytes stops early at the
						// end of the stream.
						buffer = reader.ReadBytes((int)sourceStream.Length);
					}
				}
			}

			return buffer;
		}

		//キー長を調整
		private static byte[] GenerateKey(string key, int length)
		{
			byte[] buffer = new byte[length];

			for(int i = 0; i < length; ++i)
			{
				// The key string is cycled and the index is added to each byte. For key "ab" at
				// i=2, 'a' (97) + 2 = 99. An empty key throws DivideByZeroException.
				buffer[i] = (byte)(((byte)key[i % key.Length] + i) & 0xFF);
			}
		
			return buffer;
		}
	}
}
