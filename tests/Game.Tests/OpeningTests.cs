using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The opening.</summary>
public class OpeningTests : EngineTest
{
    [Fact]
    public void HoldingSpaceSkipsAndBlocksEnteringThenPrologueLoads()
    {
        SceneManager.LoadScene("Opening");
        GameObject go = Scenes.Inactive("OpenningAnim");
        GameObject op = Scenes.Inactive("Op", go.transform);
        Animator opAnimator = op.AddComponent<Animator>();
        Animator skipAnimator = Scenes.Child("SkipTip", go.transform).AddComponent<Animator>();
        Image progress = Scenes.UIChild("SkipProgress", go.transform).AddComponent<Image>();
        OpenningAnim anim = go.AddComponent<OpenningAnim>();
        Scenes.Set(anim, "_opAnimator", opAnimator);
        Scenes.Set(anim, "_skipAnimator", skipAnimator);
        Scenes.Set(anim, "_skipProgress", progress);
        go.SetActive(true);

        anim.PlayOp();
        Assert.True(op.activeSelf);
        Assert.True(opAnimator.GetCurrentAnimatorStateInfo(0).IsName("FirstTransition"));
        Assert.True(skipAnimator.GetCurrentAnimatorStateInfo(0).IsName("ShowSkipTip"));

        // A short hold fills the bar; letting go empties it again.
        EngineHost.PressKey(KeyCode.Space);
        EngineHost.Step(25);
        Assert.Equal(0.5f, progress.fillAmount, 3);
        EngineHost.ReleaseKey(KeyCode.Space);
        EngineHost.Step();
        Assert.Equal(0f, progress.fillAmount);

        // Held for the whole skip time, the skip plays once the bar is full.
        EngineHost.PressKey(KeyCode.Space);
        EngineHost.Step(49);
        Assert.True(skipAnimator.GetCurrentAnimatorStateInfo(0).IsName("ShowSkipTip"));
        EngineHost.Step(3);
        Assert.True(skipAnimator.GetCurrentAnimatorStateInfo(0).IsName("Skip"));
        EngineHost.ReleaseKey(KeyCode.Space);

        // The clip's EnterGame event now loads nothing; the skip animation's own call loads the prologue.
        go.SendMessage("EnterGame");
        EngineHost.Step();
        Assert.Equal("Opening", SceneManager.GetActiveScene().name);
        Assert.True(anim);
        anim.LoadPrologueScene();
        Assert.Equal("Prologue", SceneManager.GetActiveScene().name);
        Assert.False(anim);
    }
}
