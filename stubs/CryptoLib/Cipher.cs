// Stand-in for the maker's own CryptoLib, which is not to be had here. It would reveal the
// program's encrypted content, so by the project's rule it decrypts nothing and always refuses.
using System;

namespace De.BradeFen.CryptoLib
{
    public class Cipher
    {
        public byte[] entschluesselByteDataMitAES256(byte[] data, byte[] key)
        {
            throw new NotSupportedException("Stand-in for CryptoLib: it decrypts nothing.");
        }
    }
}
