// Stand-in for Javax.Crypto (Cipher "RSA/ECB/PKCS1Padding") and Javax.Security.Auth.X500: real RSA from System.Security.Cryptography.
using System;
using System.Security.Cryptography;
using Java.Security;

namespace Javax.Crypto
{
	public enum CipherMode { EncryptMode = 1, DecryptMode = 2 }

	public partial class Cipher : Java.Lang.Object
	{
		private CipherMode mode;
		private RsaKey key;

		private Cipher() { }

		public static Cipher GetInstance(string transformation)
		{
			// Only this one is offered; Java has more and signals unknown ones with
			// NoSuchAlgorithmException, not CryptographicException.
			if (transformation != "RSA/ECB/PKCS1Padding")
				throw new CryptographicException("Cipher " + transformation + " not available");
			return new Cipher();
		}

		public void Init(CipherMode opmode, IKey key)
		{
			mode = opmode;
			this.key = (RsaKey)key;
		}

		public byte[] DoFinal(byte[] input)
		{
			using (var rsa = RSA.Create())
			{
				rsa.ImportParameters(key.Parameters);
				return mode == CipherMode.EncryptMode
					? rsa.Encrypt(input, RSAEncryptionPadding.Pkcs1)
					: rsa.Decrypt(input, RSAEncryptionPadding.Pkcs1);
			}
		}
	}
}

namespace Javax.Security.Auth.X500
{
	public sealed partial class X500Principal : Java.Lang.Object
	{
		private readonly string name;

		public X500Principal(string name) { this.name = name; }

		public override string ToString() { return name; }
	}
}
