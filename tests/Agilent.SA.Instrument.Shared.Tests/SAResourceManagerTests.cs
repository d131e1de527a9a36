using System;
using System.Globalization;
using System.Resources;
using System.Threading;
using Agilent.SA.SystemInternal;
using Xunit;

namespace Agilent.SA.Instrument.Shared.Tests
{
    // A module named by its enum type: its ids are looked up as "SaveRecall.<id>".
    public enum SaveRecall
    {
        AccessDenied,
        NoSuchMessage,
    }

    public class SAResourceManagerTests
    {
        private static SAResourceManager NewManager()
        {
            return new SAResourceManager(typeof(SAResourceManager).Assembly.Location);
        }

        [Fact]
        public void GetsMessagesByKeyWithAndWithoutArguments()
        {
            SAResourceManager mgr = NewManager();

            Assert.Equal("Limit Test", mgr.GetMessage("Softpanel.LimitTest"));
            Assert.Equal("Save Screen Image", mgr.GetMessage("SaveScreenImageGuide.Headline"));
            Assert.Equal("Access denied: /data/x.state", mgr.GetMessage("SaveRecall.AccessDenied", "/data/x.state"));
        }

        [Fact]
        public void GetsMessagesByEnumIdAndByMessageId()
        {
            SAResourceManager mgr = NewManager();

            Assert.Equal("Access denied: a", mgr.GetMessageWithEnum(SaveRecall.AccessDenied, "a"));
            Assert.Equal("Settings conflict", mgr.GetMessage((short)-221));
            Assert.Equal("-00221", mgr.GetKeyFromMessageId(-221));
            Assert.Equal("00042", mgr.GetKeyFromMessageId(42));
        }

        [Fact]
        public void FormatsInTheGivenCultureAndRestoresTheThreadCulture()
        {
            SAResourceManager mgr = NewManager();
            CultureInfo before = Thread.CurrentThread.CurrentCulture;

            Assert.Equal("Access denied: 1,5", mgr.GetMessage("SaveRecall.AccessDenied", new CultureInfo("de-DE"), 1.5));
            Assert.Equal("Access denied: 1.5", mgr.GetMessageWithEnum(SaveRecall.AccessDenied, new CultureInfo("en-US"), 1.5));
            // No catalog in another language: the English text is the fallback.
            Assert.Equal("Off", mgr.GetMessage("Softpanel.Off", new CultureInfo("fr-FR")));
            Assert.Same(before, Thread.CurrentThread.CurrentCulture);
        }

        [Fact]
        public void UnknownKeysAndIdsGiveNullAndUnknownModulesThrow()
        {
            SAResourceManager mgr = NewManager();

            Assert.Null(mgr.GetMessage("Softpanel.NoSuchKey"));
            Assert.Null(mgr.GetMessageWithEnum(SaveRecall.NoSuchMessage));
            Assert.Null(mgr.GetMessage((short)123));
            Assert.Throws<MissingManifestResourceException>(() => mgr.GetMessage("NoSuchModule.Key"));
            Assert.Throws<ArgumentOutOfRangeException>(() => mgr.GetMessage("KeyWithoutModule"));
        }

        [Fact]
        public void HandsOutTheResourceManagerOfAModule()
        {
            SAResourceManager mgr = NewManager();

            Assert.Same(mgr.GetResourceManager("Softpanel.On"), mgr.GetResourceManager("Softpanel.Off"));
            Assert.Equal("Directory not found", mgr.GetResourceManager("SaveRecall.DirectoryNotFound").GetString("SaveRecall.DirectoryNotFound"));
            Assert.Equal("File name error", mgr.GetResourceManager((short)-257).GetString("-00257"));
        }

        [Fact]
        public void RefusesAnEmptyOrMissingResourceFile()
        {
            Assert.Throws<Exception>(() => new SAResourceManager(""));
            Assert.Throws<System.IO.FileNotFoundException>(() => new SAResourceManager("/no/such/Resources.dll"));
        }
    }
}
