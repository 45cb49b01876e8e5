// The scripts keep static state (PlayerPrefs, GameManager.Instance, Login.Baseurl), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class JsonHelperTests
    {
        [Fact]
        public void FromJsonReadsATopLevelArray()
        {
            BetRecord[] records = JsonHelper.FromJson<BetRecord>("[{\"betNumber\":\"12\",\"betAmount\":10},{\"betNumber\":\"A3\",\"betAmount\":5}]");

            Assert.Equal(2, records.Length);
            Assert.Equal("12", records[0].betNumber);
            Assert.Equal(10, records[0].betAmount);
            Assert.Equal("A3", records[1].betNumber);
            Assert.Equal(5, records[1].betAmount);
        }
    }
}
