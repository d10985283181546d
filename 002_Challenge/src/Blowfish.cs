using System;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace CalreVo{
    /// <summary>
    /// Blowfish on BouncyCastle's engine, block by block with PKCS#7 padding, written as lowercase hex:
    /// the portal, holding the same key, decodes it back.
    /// </summary>
    public class Blowfish{
        private byte[] __key;

        public Blowfish(string key)
        {
            __key = Encoding.UTF8.GetBytes(key);
        }

        public string Encode(string text)
        {
            PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new BlowfishEngine(), new Pkcs7Padding());
            cipher.Init(true, new KeyParameter(__key));
            byte[] result = cipher.DoFinal(Encoding.UTF8.GetBytes(text));
            return Convert.ToHexString(result).ToLowerInvariant();
        }
    }
}
