using Xunit;

namespace Canvas.Tests
{
    /// <summary>
    /// The client's own rules that load without WPF.
    /// </summary>
    public class ClientTests
    {
        [Fact]
        public void SavedPasswordDecryptsWithTheKeyTheStartReadsItWith()
        {
            // AppConfiguration.SaveUserResponse and ucSynchronizeProgress.UpdateUserDetails encrypt,
            // AppConfiguration.LoadSettings decrypts at the next start, all with this key.
            string saved = Helper.Encryption.Encrypt(" s3cret pass ".Trim(), "<password-encryption-key>");

            Assert.NotEqual("s3cret pass", saved);
            Assert.Equal("s3cret pass", Helper.Encryption.Decrypt(saved, "<password-encryption-key>"));
        }
    }
}
