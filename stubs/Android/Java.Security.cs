// Stand-in for Java.Security (the "AndroidKeyStore" KeyStore and KeyPairGenerator, Cert, Spec) and Java.Math.BigInteger: real RSA keys from System.Security.Cryptography, kept per alias in a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace Java.Security
{
	public partial interface IKey { }
	public partial interface IPublicKey : IKey { }
	public partial interface IPrivateKey : IKey { }

	internal sealed class RsaKey : Java.Lang.Object, IPublicKey, IPrivateKey
	{
		internal readonly RSAParameters Parameters;
		internal RsaKey(RSAParameters parameters) { Parameters = parameters; }
	}

	public sealed partial class KeyPair : Java.Lang.Object
	{
		internal KeyPair() { }
	}

	public partial class KeyStore : Java.Lang.Object
	{
		public partial interface ILoadStoreParameter { }
		public partial interface IProtectionParameter { }
		public partial interface IEntry { }

		public sealed partial class PrivateKeyEntry : Java.Lang.Object, IEntry
		{
			internal PrivateKeyEntry(IPrivateKey key) { PrivateKey = key; }
			public IPrivateKey PrivateKey { get; private set; }
		}

		// PKCS#8 private keys by alias, for the process lifetime; each is also a file in Folder so a later start finds it.
		private static Dictionary<string, byte[]> sKeys;
		private static readonly object sLock = new object();

		private static string Folder => Android.App.Host.Dir("AndroidKeyStore");

		private KeyStore() { }

		/// <summary>
		/// Any type gives the same folder-backed store, whereas Java throws KeyStoreException for
		/// an unknown type.
		/// </summary>
		public static KeyStore GetInstance(string type) { return new KeyStore(); }

		public void Load(ILoadStoreParameter param) { Keys(); }

		private static Dictionary<string, byte[]> Keys()
		{
			lock (sLock)
			{
				if (sKeys == null)
				{
					sKeys = new Dictionary<string, byte[]>();
					if (Directory.Exists(Folder))
						foreach (var f in Directory.GetFiles(Folder, "*.pk8"))
							sKeys[Path.GetFileNameWithoutExtension(f)] = File.ReadAllBytes(f);
				}
				return sKeys;
			}
		}

		internal static void Store(string alias, byte[] pkcs8)
		{
			var keys = Keys();
			lock (sLock)
			{
				Directory.CreateDirectory(Folder);
				File.WriteAllBytes(Path.Combine(Folder, alias + ".pk8"), pkcs8);
				keys[alias] = pkcs8;
			}
		}

		private static RSAParameters? Find(string alias, bool withPrivate)
		{
			byte[] pkcs8;
			lock (sLock)
				if (!Keys().TryGetValue(alias, out pkcs8))
					return null;
			using (var rsa = RSA.Create())
			{
				rsa.ImportPkcs8PrivateKey(pkcs8, out _);
				return rsa.ExportParameters(withPrivate);
			}
		}

		public bool ContainsAlias(string alias)
		{
			lock (sLock)
				return Keys().ContainsKey(alias);
		}

		public Cert.Certificate GetCertificate(string alias)
		{
			var p = Find(alias, false);
			return p == null ? null : new Cert.Certificate(new RsaKey(p.Value));
		}

		public IEntry GetEntry(string alias, IProtectionParameter protParam)
		{
			var p = Find(alias, true);
			return p == null ? null : new PrivateKeyEntry(new RsaKey(p.Value));
		}
	}

	public partial class KeyPairGenerator : Java.Lang.Object
	{
		private readonly string provider;
		private Spec.IAlgorithmParameterSpec spec;

		private KeyPairGenerator(string provider) { this.provider = provider; }

		public static KeyPairGenerator GetInstance(string algorithm, string provider)
		{
			if (algorithm != "RSA")
				throw new CryptographicException("KeyPairGenerator " + algorithm + " not available");
			return new KeyPairGenerator(provider);
		}

		public void Initialize(Spec.IAlgorithmParameterSpec @params) { spec = @params; }

		// With the "AndroidKeyStore" provider the new pair lands in the key store under the spec's alias.
		public KeyPair GenerateKeyPair()
		{
			// The size is always 2048 bits whatever the spec says.
			using (var rsa = RSA.Create(2048))
			{
				var androidSpec = spec as Android.Security.KeyPairGeneratorSpec;
				if (provider == "AndroidKeyStore" && androidSpec != null)
					KeyStore.Store(androidSpec.Alias, rsa.ExportPkcs8PrivateKey());
			}
			// The returned pair holds no keys, unlike Java, where it carries the generated public
			// and private key.
			return new KeyPair();
		}
	}
}

namespace Java.Security.Cert
{
	public partial class Certificate : Java.Lang.Object
	{
		internal Certificate(IPublicKey publicKey) { PublicKey = publicKey; }
		public IPublicKey PublicKey { get; private set; }
	}
}

namespace Java.Security.Spec
{
	public partial interface IAlgorithmParameterSpec { }
}

namespace Java.Math
{
	public partial class BigInteger : Java.Lang.Object
	{
		private readonly System.Numerics.BigInteger value;

		private BigInteger(System.Numerics.BigInteger value) { this.value = value; }

		public static BigInteger ValueOf(long val) { return new BigInteger(val); }

		public override string ToString() { return value.ToString(); }
	}
}
