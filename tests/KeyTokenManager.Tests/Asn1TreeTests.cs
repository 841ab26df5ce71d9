/*
 * Checks ASN1Tree against certificates and keys that Npki builds with BouncyCastle. Every test
 * first passes the bytes to LoadData through Load, then calls one getter and checks both its
 * success output and the error code it returns for a document that breaks one of its rules. The
 * tests also show that loading again replaces the earlier document. A tree that failed on a wrong
 * password still opens with the right one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Xunit;

namespace KeyTokenManager.Tests
{
    public class Asn1TreeTests
    {
        /// <summary>
        /// Seed 3 fixes the key, certificate and random bytes this class sees.
        /// </summary>
        static readonly Npki Data = new Npki(3, "홍길동", new DateTime(2040, 12, 31, 0, 0, 0, DateTimeKind.Utc));

        /// <summary>
        /// Asserts that LoadData returns 0, so a parse failure shows up here rather than as a
        /// misleading getter error.
        /// </summary>
        static ASN1Tree Load(byte[] abData)
        {
            ASN1Tree tree = new ASN1Tree();
            Assert.Equal(0, tree.LoadData(abData));
            return tree;
        }

        [Fact]
        public void GetCertInfoReadsNameTypeIssuerAndExpiry()
        {
            string[] asInfo;
            // The four strings are the subject's common name, a type label, the issuer and the
            // expiry date formatted as year-month-day.
            Assert.Equal(0, Load(Data.Certificate).GetCertInfo(out asInfo));
            Assert.Equal(new[] { "홍길동", "개인 금융", "yessign", "2040-12-31" }, asInfo);

            // A name attribute other than C, O, OU and CN is refused.
            X509Name withLocality = new X509Name(new List<DerObjectIdentifier> { X509Name.C, X509Name.L, X509Name.CN },
                new List<string> { "KR", "Seoul", "x" });
            // Only the subject name differs from the good certificate, because the second
            // extension is still the subject key identifier.
            byte[] cert = Data.MakeCertificate(withLocality, DateTime.UtcNow, X509Extensions.SubjectKeyIdentifier);
            Assert.Equal(ASN1Tree.ERR_CERT_INFO, Load(cert).GetCertInfo(out asInfo));

            // A tree loaded again holds only the new document.
            ASN1Tree tree = Load(cert);
            // The tree already holds the refused certificate, so a successful GetCertInfo here
            // shows that nothing from it remains.
            Assert.Equal(0, tree.LoadData(Data.Certificate));
            Assert.Equal(0, tree.GetCertInfo(out asInfo));
            Assert.Equal("홍길동", asInfo[0]);
        }

        [Fact]
        public void GetDecryptedDataOpensBothKeyLayoutsAndTellsAWrongPassword()
        {
            // Both layouts wrap the same PrivateKeyInfo under the same password, each with a fresh
            // salt drawn from Data's shared random generator.
            byte[] pbes2 = Data.EncryptPbes2(Data.PrivateKeyInfo, Npki.Password);
            byte[] pbeSeed = Data.EncryptPbeSeed(Data.PrivateKeyInfo, Npki.Password);
            byte[] abData;

            Assert.Equal(0, Load(pbes2).GetDecryptedData(out abData, Npki.Password));
            Assert.Equal(Data.PrivateKeyInfo, abData);
            Assert.Equal(0, Load(pbeSeed).GetDecryptedData(out abData, Npki.Password));
            Assert.Equal(Data.PrivateKeyInfo, abData);

            // Each layout keeps one tree, so the later right-password calls run on a tree that has
            // just failed.
            ASN1Tree pbes2Tree = Load(pbes2), pbeSeedTree = Load(pbeSeed);
            Assert.Equal(ASN1Tree.ERR_PASSWORD, pbes2Tree.GetDecryptedData(out abData, "wrong-pass"));
            Assert.Equal(ASN1Tree.ERR_PASSWORD, pbeSeedTree.GetDecryptedData(out abData, "wrong-pass"));
            // The out buffer is null after the PBE-SEED failure.
            Assert.Null(abData);

            // The same tree opens with the right password after a wrong one.
            Assert.Equal(0, pbes2Tree.GetDecryptedData(out abData, Npki.Password));
            Assert.Equal(Data.PrivateKeyInfo, abData);
            Assert.Equal(0, pbeSeedTree.GetDecryptedData(out abData, Npki.Password));
            Assert.Equal(Data.PrivateKeyInfo, abData);

            // An unencrypted key has no algorithm to open it with.
            Assert.Equal(ASN1Tree.ERR_DEC_DATA, Load(Data.PrivateKeyInfo).GetDecryptedData(out abData, Npki.Password));
        }

        [Fact]
        public void GetSignCertDerDataGivesKeyIdAndSubject()
        {
            List<byte[]> parts;
            // The parts are the subject key identifier's bytes followed by the DER encoding of the
            // subject name.
            Assert.Equal(0, Load(Data.Certificate).GetSignCertDerData(out parts));
            Assert.Equal(new[] { Npki.SubjectKeyId, Data.SubjectName }, parts);

            // The second extension must be the subject key identifier.
            byte[] cert = Data.MakeCertificate(new X509Name("C=KR,CN=x"),
                DateTime.UtcNow, X509Extensions.IssuerAlternativeName);
            Assert.Equal(ASN1Tree.ERR_SIGN_CERT_DER, Load(cert).GetSignCertDerData(out parts));
        }

        [Fact]
        public void GetSignPriKeyDataSplitsBothKeyLayouts()
        {
            // These are the eight RSA components in PKCS#1 order, as unsigned big-endian bytes
            // without a sign byte.
            byte[][] rsa = new[] { Data.Key.Modulus, Data.Key.PublicExponent, Data.Key.Exponent, Data.Key.P, Data.Key.Q,
                Data.Key.DP, Data.Key.DQ, Data.Key.QInv }.Select(b => b.ToByteArrayUnsigned()).ToArray();
            List<byte[]> parts;

            Assert.Equal(0, Load(Data.PrivateKeyInfo).GetSignPriKeyData(out parts));
            // Nine parts come back, with the random number attribute first, so parts[1] is the
            // modulus.
            Assert.Equal(new[] { Data.RandomNum }.Concat(rsa), parts);
            // A 1024-bit modulus is 128 bytes.
            Assert.Equal(128, parts[1].Length);

            // The RAAdmin key is a bare RSA key: twenty zero bytes stand for the random number.
            Assert.Equal(0, Load(Data.RsaPrivateKey).GetSignPriKeyData(out parts));
            Assert.Equal(new[] { new byte[20] }.Concat(rsa), parts);

            // Only the attribute OID differs from Data.PrivateKeyInfo, and that is enough for the
            // getter to refuse the key.
            Assert.Equal(ASN1Tree.ERR_SIGN_PRI_KEY, Load(Data.MakePrivateKeyInfo("1.2.3.4")).GetSignPriKeyData(out parts));

            // A CRT coefficient one byte short keeps its slot size, with a leading zero.
            Npki shortQInv = new Npki(51, "x", DateTime.UtcNow, 63);
            byte[] qInv = new byte[64];
            // The expected slot is 64 bytes, with the 63-byte value copied in at offset 1, so byte
            // 0 stays zero.
            shortQInv.Key.QInv.ToByteArrayUnsigned().CopyTo(qInv, 1);
            Assert.Equal(0, Load(shortQInv.PrivateKeyInfo).GetSignPriKeyData(out parts));
            // Index 8 is QInv: the random number, then modulus, public exponent, private exponent,
            // P, Q, DP, DQ and QInv.
            Assert.Equal(qInv, parts[8]);
            Assert.Equal(0, Load(shortQInv.RsaPrivateKey).GetSignPriKeyData(out parts));
            Assert.Equal(qInv, parts[8]);
        }
    }
}
