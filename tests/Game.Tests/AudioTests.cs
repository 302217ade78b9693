/*
 * Checks how AudioSystem routes sounds for game events. Music events share one BGM child source
 * and only swap its clip. UI events share a UI_Audio source. Events tied to a game object play on
 * that object: BOX_BREAK positional (spatialBlend 1), SPAWN flat (0). SetVolume gives music its
 * first value and every other sound its second, and a true third argument mutes. PlaybackBGM sets
 * the music pitch to -2 and RecoverPlay sets it back to 1.
 */
using UnityEngine;
using Xunit;

/// <summary>Sound for game events.</summary>
public class AudioTests : EngineTest
{
    [Fact]
    public void EventsPlayOnTheirSourcesAndVolumesSplit()
    {
        AudioSystem audio = Scenes.Audio();
        GameObject box = new GameObject("Box");

        audio.Play(null, EventBase.EventType.BGM_S1);
        AudioSource bgm = audio.transform.Find("BGM").GetComponent<AudioSource>();
        Assert.Equal("BGM_S1", bgm.clip.name);
        audio.Play(null, EventBase.EventType.BGM_S2);
        Assert.Same(bgm, audio.transform.Find("BGM").GetComponent<AudioSource>());
        Assert.Equal("BGM_S2", bgm.clip.name);
        Assert.True(bgm.isPlaying);

        audio.Play(null, EventBase.EventType.UI_MOVE);
        audio.Play(null, EventBase.EventType.UI_PRESS);
        AudioSource ui = audio.transform.Find("UI_Audio").GetComponent<AudioSource>();
        Assert.Equal("UI_PRESS", ui.clip.name);
        // UI sounds add no child here, so only BGM and UI_Audio sit under the audio object.
        Assert.Equal(2, audio.transform.childCount);

        audio.Play(box, EventBase.EventType.BOX_BREAK);
        audio.Play(box, EventBase.EventType.SPAWN);
        Assert.True(Playing(box, EventBase.EventType.BOX_BREAK));
        Assert.Equal(1f, SoundOn(box, EventBase.EventType.BOX_BREAK).spatialBlend);
        Assert.Equal(0f, SoundOn(box, EventBase.EventType.SPAWN).spatialBlend);

        // With a false flag the split is bgm 0.5, UI 0.25, and the box sound also 0.25, like the
        // UI sound.
        audio.SetVolume(0.5f, 0.25f, false);
        Assert.Equal(0.5f, bgm.volume);
        Assert.Equal(0.25f, ui.volume);
        Assert.Equal(0.25f, SoundOn(box, EventBase.EventType.BOX_BREAK).volume);
        // The same values with a true flag still leave music and object sounds at 0.
        audio.SetVolume(0.5f, 0.25f, true);
        Assert.Equal(0f, bgm.volume);
        Assert.Equal(0f, SoundOn(box, EventBase.EventType.SPAWN).volume);

        audio.PlaybackBGM();
        Assert.Equal(-2f, bgm.pitch);
        audio.RecoverPlay();
        Assert.Equal(1f, bgm.pitch);
    }
}
