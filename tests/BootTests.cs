using UnityEngine;
using Xunit;

public class BootTests : GameTest {
    [Fact]
    public void FirstStartMakesOneSavePerLevelFile() {
        Assert.Equal(64, X.i.GetSave().levels.Count);
        Assert.Equal(1, X.i.session);
        Assert.True(PlayerPrefs.HasKey("Save_tls"));
    }
}
