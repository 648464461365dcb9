using System;
using System.IO;
using System.Xml;
using Canvas.Common;
using Canvas.Common.Enumeration;
using Canvas.Common.Model;
using Canvas.DataTypes;
using Xunit;
using static Canvas.Common.ApplicationEnums;

namespace Canvas.Tests
{
    /// <summary>
    /// Canvas.Common: the request XML, the request numbers on the wire, the enum numbers that given
    /// SQL fixes, and the log file's level filter and upload cycle.
    /// </summary>
    public class CommonTests
    {
        [Fact]
        public void RequestParameterRendersAttributesAndChildNodes()
        {
            XmlDocument doc = new XmlDocument();
            XmlNode data = doc.AppendChild(doc.CreateElement("Data"));
            SyncRequestParameter form = new SyncRequestParameter("Form", "");
            form.Attributes.Add(new SyncRequestAttribute("ID", "7"));
            SyncRequestParameter folders = new SyncRequestParameter("Folders", "");
            SyncRequestParameter folder = new SyncRequestParameter("Folder", "x&y");
            folder.Attributes.Add(new SyncRequestAttribute("Name", "A\"B"));
            folders.ChildNodes.Add(folder);
            form.ChildNodes.Add(folders);

            form.AddNodeAndAttributes(data, doc);

            Assert.Equal("<Data><Form ID=\"7\"><Folders><Folder Name=\"A&quot;B\">x&amp;y</Folder></Folders></Form></Data>", doc.OuterXml);
        }

        [Fact]
        public void ScreenRequestNamesGoOutAsTheEngineNumbers()
        {
            XmlDocument doc = new XmlDocument();
            Assert.Equal(((int)REQUEST_TYPE.VERIFY_USERID).ToString(), doc.NewAtribute("Type", REQUEST_TYPE.USER.ToString()).Value);
            Assert.Equal(((int)REQUEST_TYPE.FORGOT_PASSWORD).ToString(), doc.NewAtribute("TYPE", "RESEST_PASSWORD").Value);
            Assert.Equal(((int)REQUEST_TYPE.REQUEST_CONTACT_SUPPORT).ToString(), doc.NewAtribute("type", "UPLOAD_LOG_FILE").Value);
            Assert.Equal(((int)REQUEST_TYPE.UPLOAD_RESPONSE).ToString(), doc.NewAtribute("Type", "SUBMISSION").Value);
            Assert.Equal("image", doc.NewAtribute("type", "image", true).Value);
            Assert.Throws<ArgumentException>(() => doc.NewAtribute("Type", "image"));
        }

        [Fact]
        public void StatusesMeetTheNumbersOfTheGivenSqlAndTheScreens()
        {
            // TblResponse selects FAILED as "ResponseStatus in (1)"; TblForm counts 1 as completed.
            Assert.Equal(1, (int)RESPONSE_STATUS.NOT_SYNCED);
            Assert.Equal(RESPONSE_STATUS.APPROVED, RESPONSE_STATUS.NOT_SYNCED);
            // TblResponseDataChunk sends the photos of responses "in (1,2,3)", SYNCED ones among them.
            Assert.InRange((int)RESPONSE_STATUS.SYNCED, 1, 3);
            Assert.Equal(5100, (int)REQUEST_RESULT_CODE.USER_FREEMIUM);
            // ucSynchronizeProgress compares the engine's status by its text.
            Assert.Equal(SYNC_STATUS._SUCCESS.ToString(), SYNC_STATUS.OK.ToString());
            Assert.Equal(SYNC_STATUS._FAIL_BECAUSE_PAYWALL.ToString(), SYNC_STATUS.FREEMIUM.ToString());
        }

        [Fact]
        public void LogLevelFilterAndUploadCycle()
        {
            string dir = Path.Combine(Path.GetTempPath(), "canvas-log-" + Guid.NewGuid().ToString("N"));
            Logging.LogDirectory = dir;
            try
            {
                // Contact support lists the folder after saving, also before any line was logged.
                Logging.SaveForUpload();
                Assert.Empty(Directory.GetFiles(dir, "*." + Logging.EXT_LOG_FILE_UPLOAD));

                Logging.UpdateLogLevel(Logging.GetLogLevelText("Warning"));
                Logging.LogMessage("T", "M", "kept", LOG_LEVEL.ERROR);
                Logging.LogMessage("T", "M", "dropped", LOG_LEVEL.INFO);
                string log = File.ReadAllText(Logging.LogFilePath);
                Assert.Contains("kept", log);
                Assert.DoesNotContain("dropped", log);

                Logging.SaveForUpload();
                Assert.True(Logging.UploadFilesExist());
                Assert.Contains("kept", File.ReadAllText(Directory.GetFiles(dir, "*." + Logging.EXT_LOG_FILE_UPLOAD)[0]));
                Logging.LogFileCleanUp();
                Assert.False(Logging.UploadFilesExist());

                Logging.UpdateLogLevel(LOG_LEVEL.OFF);
                Logging.LogMessage("T", "M", "off", LOG_LEVEL.ALWAYS);
                Assert.False(File.Exists(Logging.LogFilePath));
            }
            finally
            {
                Logging.UpdateLogLevel(LOG_LEVEL.INFORMATION);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void LogLevelTextsRoundTripThroughEveryName()
        {
            Assert.Equal("Information", Logging.GetLogLevelItem(LOG_LEVEL.LEVEL3.ToString()));
            Assert.Equal(LOG_LEVEL.INFORMATION, Logging.GetLogLevelText("Information"));
            Assert.Equal(LOG_LEVEL.ERROR, Logging.GetLogLevelText(""));
        }

        [Fact]
        public void ParserFallsBackWhereAValueDoesNotParse()
        {
            Assert.Equal(0, Parser.GetInt("x"));
            Assert.Equal(1, Parser.GetInt(SECTION_TYPE.Main));
            Assert.Equal(12, "12".GetInt());
            Assert.True(Parser.GetBool("True", false));
            Assert.True(Parser.GetBool(1, false));
            Assert.True(Parser.GetBool("maybe", true));
            Assert.Null(Parser.GetDateTime("2024-13-01", "yyyy-MM-dd"));
            Assert.Equal(new DateTime(2024, 2, 1), Parser.GetDateTime("2024-02-01", "yyyy-MM-dd"));
        }

        [Fact]
        public void EmailAddressCheck()
        {
            Assert.True(Validations.EmailAddressCheck("a.b@example.com"));
            Assert.False(Validations.EmailAddressCheck("a b@example.com"));
            Assert.False(Validations.EmailAddressCheck("ab@example"));
        }
    }
}
