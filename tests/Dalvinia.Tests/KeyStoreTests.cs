using System.Threading;
using Dalvinia.Droid;
using Xunit;

namespace Dalvinia.Tests
{
    public class KeyStoreTests
    {
        [Fact]
        public void EncryptThenDecryptGivesThePlainTextBack()
        {
            var manager = KeyStoreManager.Create(new Android.App.Application());
            // The key pair is made in the background, so Encrypt gives null until it exists.
            string cipherText = null;
            for (int i = 0; i < 600 && cipherText == null; i++)
            {
                cipherText = manager.Encrypt("student@example.com");
                if (cipherText == null) Thread.Sleep(50);
            }

            Assert.NotNull(cipherText);
            Assert.DoesNotContain("student", cipherText);
            Assert.Equal("student@example.com", manager.Decrypt(cipherText));
        }
    }
}
