/*
 * Encrypts and decrypts strings with an RSA key pair kept in the Android key store under a fixed
 * alias. Create builds the single shared instance, whose constructor starts key generation on a
 * background task and returns at once; an Encrypt or Decrypt made before generation finishes finds
 * no key, logs an error and returns null. Encrypt uses the public key from the alias's certificate
 * and returns Base64 text, and Decrypt reverses this with the private key. Any exception in these
 * steps is logged and becomes a null result.
 */
using Android.Content;
using Android.Security;
using Android.Util;
using System;

using Java.Math;
using Javax.Crypto;
using Javax.Security.Auth.X500;

using Java.Security;
using Java.Security.Cert;
using Java.Security.Spec;
using Java.Util;

using System.Text;

namespace Dalvinia.Droid
{
  public class KeyStoreManager
  {
    private static KeyStoreManager gInstance = null;
    static readonly string KEY_ALIAS = "TunemojiKey";
    static readonly int SERIAL_NUM = 1953;
    static readonly string KEY_STORE = "AndroidKeyStore";
    static readonly string KEY_ALGORISM = "RSA";
    static readonly string CIPHER_ALGORITHM = "RSA/ECB/PKCS1Padding";

    public static KeyStoreManager Instance {
      get { return gInstance; }
    }

    /// <summary>
    /// Later calls return the first instance and ignore their context; Instance stays null until
    /// Create is first called.
    /// </summary>
    public static KeyStoreManager Create(Context context)
    {
      if (gInstance == null)
        gInstance = new KeyStoreManager(context);
      return gInstance;
    }

    private KeyStoreManager(Context context)
    {
      System.Threading.Tasks.Task.Run(() => GenerateKey(context));
    }

    public string Encrypt(string plainText)
    {
      try
      {
        KeyStore keyStore = KeyStore.GetInstance(KEY_STORE);
        keyStore.Load(null);

        var entry = keyStore.GetCertificate(KEY_ALIAS);
        if (entry == null)
        {
          Debugger.E("Not an instance of a PrivateKeyEntry");
          return null;
        }
        var publicKey = entry.PublicKey;

        var cipher = Javax.Crypto.Cipher.GetInstance(CIPHER_ALGORITHM);
        cipher.Init(CipherMode.EncryptMode, publicKey);
        // With PKCS1 padding the whole UTF-8 text must fit in one RSA block, the key's byte length
        // minus 11, for example 245 bytes with a 2048-bit key.
        var encryptedText = cipher.DoFinal(System.Text.Encoding.UTF8.GetBytes(plainText));
        return Android.Util.Base64.EncodeToString(encryptedText, Base64Flags.Default);
      }
      catch (Exception ex)
      {
        Debugger.E("Encrypt string failed.", ex);
      }
      return null;
    }

    public string Decrypt(string encryptedText)
    {
      try
      {
        KeyStore keyStore = KeyStore.GetInstance(KEY_STORE);
        keyStore.Load(null);

        var entry = keyStore.GetEntry(KEY_ALIAS, null);
        // Only a private key entry holds the key needed here; any other kind of entry is treated
        // as missing.
        if (entry == null || !(entry is KeyStore.PrivateKeyEntry))
        {
          Debugger.E("Not an instance of a PrivateKeyEntry");
          return null;
        }
        var privateKey = (entry as KeyStore.PrivateKeyEntry).PrivateKey;

        var cipher = Javax.Crypto.Cipher.GetInstance(CIPHER_ALGORITHM);
        cipher.Init(CipherMode.DecryptMode, privateKey);
        var decrypted = cipher.DoFinal(Android.Util.Base64.Decode(encryptedText, Base64Flags.Default));
        return Encoding.UTF8.GetString(decrypted);
      }
      catch (Exception ex)
      {
        Debugger.E("Decrypt string failed.", ex);
      }
      return null;
    }

    private void GenerateKey(Context context)
    {
      try
      {
        KeyStore keyStore = KeyStore.GetInstance(KEY_STORE);
        keyStore.Load(null);

        // Returning early reuses the pair made on first run; a new pair would leave earlier
        // ciphertexts undecryptable.
        if (keyStore.ContainsAlias(KEY_ALIAS))
          return;

        var start = new GregorianCalendar();
        var end = new GregorianCalendar();
        // The self-signed certificate is valid from now for 30 years.
        end.Add(CalendarField.Year, 30);

        var builder  = new KeyPairGeneratorSpec.Builder(context);
        var spec = builder.SetAlias(KEY_ALIAS)
                          .SetSubject(new X500Principal("CN=" + KEY_ALIAS))
                          .SetSerialNumber(Java.Math.BigInteger.ValueOf(SERIAL_NUM))
                          .SetStartDate(start.Time)
                          .SetEndDate(end.Time)
                          .Build();

        var generator = KeyPairGenerator.GetInstance(KEY_ALGORISM, KEY_STORE);
        generator.Initialize(spec);
        // The pair is stored in the key store under the alias as it is generated; the returned
        // object is not kept.
        generator.GenerateKeyPair();
      }
      catch (Exception ex)
      {
        Debugger.E("Generate key failed.", ex);
      }
    }
  }
}
