/*
 * Boots the game, waits for both model roots and the reconnect overlay, then checks that the guide
 * shows instead of login and that the first male model is the default.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void J0_BootShowsGuideConnectsAndLoadsDefaultModels()
    {
        Game.Boot();
        Game.Until(() => Game.Find("SexObject/men")?.transform.childCount > 0 && Game.Find("SexObject/women")?.transform.childCount > 0);
        Assert.True(Game.Shown("Canvas/MainUI/ViewPanel/GuidePanel"));
        Assert.False(Game.Shown("Canvas/MainUI/ViewPanel/LoginView"));
        Game.Until(() => Game.Find("Canvas/UINetReconnect")?.transform.childCount > 0 && !Game.Shown("Canvas/UINetReconnect/GameObject"));
        // Instantiated copies get a "(Clone)" suffix, which is stripped before comparing.
        Assert.Equal(StaticData.defaultMaleKey, Game.Find("SexObject/men").transform.GetChild(0).name.Replace("(Clone)", ""));
    }
}
