using System;
using System.Threading;
using System.Xml;
using Canvas.DataTypes;
using Canvas.FieldFactory;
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

        [Fact]
        public void AttributeOrNodeTheReplyLacksReadsAsEmpty()
        {
            // ProcessUserVerification reads the login reply's User attributes this way; a reply
            // without Company gives an empty company name, not an error text; the same for a node.
            XmlDocument reply = new XmlDocument();
            reply.LoadXml("<User ID=\"12\" First=\"Ann\" Last=\"Lee\" />");
            XmlNode user = reply.SelectSingleNode("User");

            Assert.Equal("Ann", XmlHook.GetAttributeValue(user, "First"));
            Assert.Equal("", XmlHook.GetAttributeValue(user, "Company"));
            Assert.Equal("", XmlHook.GetNodeInnerText(reply, "User/Logo"));
        }

        [Fact]
        public void SubmitWaitingForHiddenGPSResumesWhenTheLastCaptureEndedBeforeItSubscribed()
        {
            // ucCanvasAppViewer.ProcessSubmit checks IsAllHiddenGPSCaptured and then subscribes; a
            // capture ending between the two must not leave the submit waiting behind the overlay.
            ManualResetEvent resumed = new ManualResetEvent(false);
            EventHandler handler = (s, e) => resumed.Set();
            Assert.True(HiddenGPSLocation.GetInstance.IsAllHiddenGPSCaptured);
            HiddenGPSLocation.GetInstance.AllHiddenGPSCaptureEvent += handler;

            Assert.True(resumed.WaitOne(5000));
            HiddenGPSLocation.GetInstance.AllHiddenGPSCaptureEvent -= handler;
        }
    }
}
