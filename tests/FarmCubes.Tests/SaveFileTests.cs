/*
 * Tests for user files saved and loaded through FileManager and for StringCipher. A save can be
 * threaded, which appends a line break and finishes later on the thread pool, and can be
 * enciphered when a key is given. The tests check round trips in all four combinations, that a
 * missing file loads as empty, that a save replaces the whole file, and that a foreign key does
 * not restore the text.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace FarmCubesTests
{
    public class SaveFileTests
    {
        const string Data = "{\"beans\":120,\"hearts\":5}";

        [Theory]
        [InlineData(false, "")]
        [InlineData(true, "")]
        [InlineData(false, "secret")]
        [InlineData(true, "secret")]
        public void A_user_file_saved_is_loaded_back(bool threaded, string cipherKey)
        {
            Engine.Fresh();
            FileManager.SaveUserFile("Shared/progress", Data, threaded, cipherKey);
            string stored = FileManager.LoadUserFile("Shared/progress");
            // A threaded save is written by the thread pool; its text ends with a line break once whole.
            for (int frame = 0; threaded && frame < 300 && !stored.EndsWith(System.Environment.NewLine); frame++)
            {
                HeadlessPlayer.RunFrame();
                System.Threading.Thread.Sleep(5);
                stored = FileManager.LoadUserFile("Shared/progress");
            }

            // An empty key stores plain text; the threaded path adds the trailing line break.
            if (cipherKey.Length == 0)
            {
                Assert.Equal(threaded ? Data + System.Environment.NewLine : Data, stored);
            }
            else
            {
                // Enciphered text must not show the plain content, and decrypting with the key
                // gives it back.
                Assert.DoesNotContain("beans", stored);
                Assert.Equal(Data, StringCipher.Decrypt(stored, cipherKey, false));
            }
        }

        [Fact]
        public void A_missing_user_file_loads_as_empty_and_a_saved_one_is_replaced_whole()
        {
            Engine.Fresh();
            Assert.Equal("", FileManager.LoadUserFile("none"));

            // A shorter text saved over a longer one must leave no tail of the first.
            FileManager.SaveUserFile("list", "a much longer first text");
            FileManager.SaveUserFile("list", "short");
            Assert.Equal("short", FileManager.LoadUserFile("list"));
            FileManager.DeleteUserFile("list");
            Assert.Equal("", FileManager.LoadUserFile("list"));
        }

        [Fact]
        public void The_cipher_needs_its_key_and_reads_back_what_the_cached_key_wrote()
        {
            string optimized = StringCipher.Encrypt(Data, "secret", true);
            // Two encryptions of the same text differ, yet each decrypts whether or not the
            // cached-key path is used.
            Assert.NotEqual(optimized, StringCipher.Encrypt(Data, "secret", true));
            Assert.Equal(Data, StringCipher.Decrypt(optimized, "secret", false));
            Assert.Equal(Data, StringCipher.Decrypt(StringCipher.Encrypt(Data, "secret", false), "secret", true));
            string withOtherKey = null;
            // A wrong key may throw or return other text; either way the original must not come
            // back.
            try { withOtherKey = StringCipher.Decrypt(optimized, "other", false); }
            catch (System.Security.Cryptography.CryptographicException) { }
            Assert.NotEqual(Data, withOtherKey);
        }
    }
}
