/*
 * Builds the test certificates and keys. The constructor draws RSA keys from a seeded SHA1PRNG
 * until every part has the wanted size, then builds the certificate, the bare key and its PKCS#8
 * form. The other methods make variants, encrypted key files and NPKI folders on disk. Every
 * random draw comes from the one m_random, so the order of calls fixes each output. Each
 * MakePrivateKeyInfo call also replaces RandomNum.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace KeyTokenManager.Tests
{
    /// <summary>
    /// Test data in the NPKI layouts, made with BouncyCastle from a fixed seed so every run sees the
    /// same bytes: a certificate whose second extension is the subject key identifier, an
    /// RSA-1024 key whose parts have the sizes the token takes (the CRT coefficient may be chosen
    /// shorter), its PKCS#8 form with the random number attribute, and that form encrypted with a
    /// password in either key file layout.
    /// </summary>
    class Npki
    {
        public const string Password = "cert-pass1";
        /// <summary>
        /// Every certificate's second extension carries these bytes, and GetSignCertDerData returns
        /// them as its first part.
        /// </summary>
        public static readonly byte[] SubjectKeyId = { 5, 6, 7, 8 };

        public readonly AsymmetricCipherKeyPair KeyPair;
        public readonly RsaPrivateCrtKeyParameters Key;
        public readonly byte[] Certificate;
        public readonly byte[] SubjectName;
        public readonly byte[] PrivateKeyInfo;
        public readonly byte[] RsaPrivateKey;
        /// <summary>
        /// Each Bytes call advances this generator, so the same sequence of calls after
        /// construction yields the same bytes.
        /// </summary>
        private readonly SecureRandom m_random;

        public Npki(int iSeed, string sName, DateTime dtNotAfter, int iQInvSize = 64)
        {
            // The false argument stops self-seeding, so the seed given next alone decides every
            // output.
            m_random = SecureRandom.GetInstance("SHA1PRNG", false);
            m_random.SetSeed(iSeed);
            RsaKeyPairGenerator gen = new RsaKeyPairGenerator();
            // Public exponent 65537, a 1024-bit modulus, and 80 as the prime certainty.
            gen.Init(new RsaKeyGenerationParameters(BigInteger.ValueOf(65537), m_random, 1024, 80));
            // A part whose top byte is zero comes out shorter. For example, a private exponent
            // below 2^1016 has 127 bytes and the key is rejected. Only keys with 128, 64, 64, 64,
            // 64 and iQInvSize bytes are kept.
            do
            {
                KeyPair = gen.GenerateKeyPair();
                Key = (RsaPrivateCrtKeyParameters)KeyPair.Private;
            } while (Size(Key.Exponent) != 128 || Size(Key.P) != 64 || Size(Key.Q) != 64 ||
                     Size(Key.DP) != 64 || Size(Key.DQ) != 64 || Size(Key.QInv) != iQInvSize);

            X509Name subject = new X509Name(
                new List<DerObjectIdentifier> { X509Name.C, X509Name.O, X509Name.OU, X509Name.CN },
                new List<string> { "KR", "yessign", "personal4IB", sName });
            Certificate = MakeCertificate(subject, dtNotAfter, X509Extensions.SubjectKeyIdentifier);
            // The DER encoding of the subject, which GetSignCertDerData returns as its second
            // part.
            SubjectName = subject.GetEncoded();

            RsaPrivateKeyStructure rsa = new RsaPrivateKeyStructure(Key.Modulus, Key.PublicExponent, Key.Exponent,
                Key.P, Key.Q, Key.DP, Key.DQ, Key.QInv);
            RsaPrivateKey = rsa.GetEncoded();
            // This OID is the attribute the tree accepts. The call also sets RandomNum for this
            // key.
            PrivateKeyInfo = MakePrivateKeyInfo("1.2.410.200004.10.1.1.3");
        }

        /// <summary>
        /// The certificate and key parts as btnCopy_Click hands them to PutCert.
        /// </summary>
        public List<byte[]> CertParts()
        {
            // The return codes are ignored, so a failing tree leaves parts as whatever the getter
            // wrote to it.
            ASN1Tree tree = new ASN1Tree();
            tree.LoadData(Certificate);
            List<byte[]> parts;
            tree.GetSignCertDerData(out parts);
            return parts;
        }

        public List<byte[]> KeyParts()
        {
            ASN1Tree tree = new ASN1Tree();
            tree.LoadData(PrivateKeyInfo);
            List<byte[]> parts;
            tree.GetSignPriKeyData(out parts);
            return parts;
        }

        /// <summary>
        /// Counts the unsigned magnitude's bytes, with leading zeros dropped.
        /// </summary>
        public static int Size(BigInteger b)
        {
            return b.ToByteArrayUnsigned().Length;
        }

        public byte[] Bytes(int iLength)
        {
            byte[] ab = new byte[iLength];
            m_random.NextBytes(ab);
            return ab;
        }

        /// <summary>
        /// The randomNum attribute's value, as GetSignPriKeyData gives it back.
        /// </summary>
        public byte[] RandomNum;

        /// <summary>
        /// Each call draws 20 new bytes and overwrites RandomNum, so RandomNum matches only the
        /// most recent PrivateKeyInfo.
        /// </summary>
        public byte[] MakePrivateKeyInfo(string sAttributeOid)
        {
            RandomNum = Bytes(20);
            // The attribute is a sequence of the OID and a set holding the random number as a bit
            // string.
            DerSequence attr = new DerSequence(new DerObjectIdentifier(sAttributeOid), new DerSet(new DerBitString(RandomNum)));
            return new PrivateKeyInfo(new AlgorithmIdentifier(PkcsObjectIdentifiers.RsaEncryption, DerNull.Instance),
                RsaPrivateKeyStructure.GetInstance(RsaPrivateKey), new DerSet(attr)).GetEncoded();
        }

        /// <summary>
        /// Serial, issuer, start date and both key-identifier values are fixed, so certificates
        /// differ only in subject, expiry, the second extension's OID and the signature.
        /// </summary>
        public byte[] MakeCertificate(X509Name subject, DateTime dtNotAfter, DerObjectIdentifier secondExtension)
        {
            X509V3CertificateGenerator gen = new X509V3CertificateGenerator();
            gen.SetSerialNumber(BigInteger.ValueOf(1234));
            gen.SetIssuerDN(new X509Name("C=KR,O=yessign,CN=yessignCA"));
            gen.SetNotBefore(new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            gen.SetNotAfter(dtNotAfter);
            gen.SetSubjectDN(subject);
            gen.SetPublicKey(KeyPair.Public);
            gen.AddExtension(X509Extensions.AuthorityKeyIdentifier, false, new AuthorityKeyIdentifier(new byte[] { 1, 2, 3, 4 }));
            gen.AddExtension(secondExtension, false, new SubjectKeyIdentifier(SubjectKeyId));
            // Signed with SHA256withRSA using the subject's own private key and the shared
            // generator.
            return gen.Generate(new Asn1SignatureFactory("SHA256WITHRSA", KeyPair.Private, m_random)).GetEncoded();
        }

        /// <summary>
        /// signPri.key in the PBES2 layout: PBKDF2 with HMAC-SHA1, SEED-CBC with the IV stored.
        /// </summary>
        public byte[] EncryptPbes2(byte[] abData, string sPassword)
        {
            // An 8-byte salt and a 16-byte IV, freshly drawn on each call.
            byte[] salt = Bytes(8), iv = Bytes(16);
            Pkcs5S2ParametersGenerator pg = new Pkcs5S2ParametersGenerator(new Sha1Digest());
            pg.Init(Encoding.UTF8.GetBytes(sPassword), salt, 2048);
            // 128 bits gives a 16-byte key, with the password as UTF-8 and 2048 iterations.
            byte[] key = ((KeyParameter)pg.GenerateDerivedMacParameters(128)).GetKey();
            // The PBKDF2 parameters hold only the salt and the count, so no key length or PRF is
            // stored.
            return new DerSequence(
                new DerSequence(PkcsObjectIdentifiers.IdPbeS2, new DerSequence(
                    new DerSequence(PkcsObjectIdentifiers.IdPbkdf2, new DerSequence(new DerOctetString(salt), DerInteger.ValueOf(2048))),
                    new DerSequence(new DerObjectIdentifier("1.2.410.200004.1.4"), new DerOctetString(iv)))),
                new DerOctetString(Seed(abData, key, iv))).GetEncoded();
        }

        /// <summary>
        /// signPri.key in the older layout: PBKDF1 with SHA-1 gives the key and, hashed once more,
        /// the IV.
        /// </summary>
        public byte[] EncryptPbeSeed(byte[] abData, string sPassword)
        {
            byte[] salt = Bytes(8);
            Pkcs5S1ParametersGenerator pg = new Pkcs5S1ParametersGenerator(new Sha1Digest());
            pg.Init(Encoding.UTF8.GetBytes(sPassword), salt, 2048);
            // 160 bits is one full 20-byte SHA-1 output.
            byte[] dk = ((KeyParameter)pg.GenerateDerivedMacParameters(160)).GetKey();
            byte[] key = new byte[16], ivHash = new byte[20], iv = new byte[16];
            // Bytes 0 to 15 form the key. SHA-1 over bytes 16 to 19 gives 20 bytes, whose first 16
            // form the IV.
            Array.Copy(dk, key, 16);
            Sha1Digest sha1 = new Sha1Digest();
            sha1.BlockUpdate(dk, 16, 4);
            sha1.DoFinal(ivHash, 0);
            Array.Copy(ivHash, iv, 16);
            // Only the OID, salt and count are stored, because the IV is derived again from the
            // password.
            return new DerSequence(
                new DerSequence(new DerObjectIdentifier("1.2.410.200004.1.15"), new DerSequence(new DerOctetString(salt), DerInteger.ValueOf(2048))),
                new DerOctetString(Seed(abData, key, iv))).GetEncoded();
        }

        private static byte[] Seed(byte[] abData, byte[] abKey, byte[] abIV)
        {
            // PKCS#7 padding over the 16-byte blocks always adds 1 to 16 bytes. For example, 600
            // bytes of input become 608, and 608 become 624.
            PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new SeedEngine()), new Pkcs7Padding());
            cipher.Init(true, new ParametersWithIV(new KeyParameter(abKey), abIV));
            return cipher.DoFinal(abData);
        }

        /// <summary>
        /// Writes the certificate into dir\NPKI\yessign\USER\sFolder with its key encrypted under
        /// Password, and returns that folder.
        /// </summary>
        public string WriteNpki(string sDir, string sFolder)
        {
            string sCertDir = Path.Combine(sDir, "NPKI", "yessign", "USER", sFolder);
            Directory.CreateDirectory(sCertDir);
            File.WriteAllBytes(Path.Combine(sCertDir, "signCert.der"), Certificate);
            // The key is encrypted afresh on each call with a new salt and IV, so two writes give
            // different key-file bytes.
            File.WriteAllBytes(Path.Combine(sCertDir, "signPri.key"), EncryptPbes2(PrivateKeyInfo, Password));
            return sCertDir;
        }
    }
}
