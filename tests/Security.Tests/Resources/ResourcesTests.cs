using Xunit;
using Strings = Check.R.Lanlerix.Properties.Resources;

namespace Security.Tests.Resources
{
    public class ResourcesTests
    {
        /// <summary>A key from the SyncMsg piece gives the text its doc comment states.</summary>
        [Fact]
        public void StatedKey_ReturnsItsText()
        {
            Assert.Equal("Error receiving {0} from update server: {1}", Strings.SyncMsg_ReceivingFileError);
        }

        /// <summary>A key whose text no file states is left out of the table, so it reads as null.</summary>
        [Fact]
        public void UnstatedKey_ReturnsNull()
        {
            Assert.Null(Strings.MinPasswdLength);
        }
    }
}
