using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace KeyTokenManager
{
  /// <summary>
  /// The SEED block cipher (16-byte block and key) in CBC mode; BouncyCastle's SeedEngine does the
  /// block work.
  /// </summary>
  class SEED
  {
    /// <summary>
    /// Replaces abData with its CBC result under abKey and abIV: iMode 1 decrypts, any other value
    /// encrypts. No padding is added or removed, so the caller checks it. Data that is not a whole
    /// number of blocks, or a key or IV that is not 16 bytes, gives null.
    /// </summary>
    public void CBC(ref byte[] abData, byte[] abKey, byte[] abIV, int iMode)
    {
      if (abData == null || abData.Length % 16 != 0 || abKey.Length != 16 || abIV.Length != 16)
      {
        abData = null;
        return;
      }

      CbcBlockCipher cbcCipher = new CbcBlockCipher(new SeedEngine());
      cbcCipher.Init(iMode != 1, new ParametersWithIV(new KeyParameter(abKey), abIV));

      byte[] abResult = new byte[abData.Length];
      for (int i = 0; i < abData.Length; i += 16)
      {
        cbcCipher.ProcessBlock(abData, i, abResult, i);
      }
      abData = abResult;
    }
  }
}
