using System;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

/// <summary>
/// XTEA on BouncyCastle's engine: the text, padded with zeros to whole blocks, encrypted block by block
/// under the first 16 bytes of the key, written as lowercase hex.
/// </summary>
public class XTea {
	public string EncryptString(string text, string key) {
		byte[] keyBytes = new byte[16];
		byte[] given = Encoding.UTF8.GetBytes(key);
		Array.Copy(given, keyBytes, Math.Min(16, given.Length));
		XteaEngine engine = new XteaEngine();
		engine.Init(true, new KeyParameter(keyBytes));
		byte[] plain = Encoding.UTF8.GetBytes(text);
		byte[] data = new byte[(plain.Length / 8 + 1) * 8];
		Array.Copy(plain, data, plain.Length);
		byte[] result = new byte[data.Length];
		for (int i = 0; i < data.Length; i += 8) {
			engine.ProcessBlock(data, i, result, i);
		}
		return Convert.ToHexString(result).ToLowerInvariant();
	}
}
