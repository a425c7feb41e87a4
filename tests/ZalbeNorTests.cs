/*
 * Checks that ToLocalizedString returns the English resource text for each of the five named
 * UpdateProgress steps, and "Unknown operation" for a value without a text.
 */
using Xunit;
using ZalbeNor;

namespace Tests
{
    public class ZalbeNorTests
    {
        [Fact]
        public void EachUpdateStepGivesItsResourceText()
        {
            Assert.Equal("Backing up existing files...", UpdateProgress.Backup.ToLocalizedString());
            Assert.Equal("Downloading installation file...", UpdateProgress.Download.ToLocalizedString());
            Assert.Equal("Expanding installation file...", UpdateProgress.Expand.ToLocalizedString());
            Assert.Equal("Copying expanded files...", UpdateProgress.Copy.ToLocalizedString());
            Assert.Equal("Restarting application...", UpdateProgress.Launching.ToLocalizedString());
            // The cast produces a value the mapping has no text for, which takes the fallback
            // branch.
            Assert.Equal("Unknown operation", ((UpdateProgress)5).ToLocalizedString());
        }
    }
}
