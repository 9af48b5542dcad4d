/*
 * Drives the music, sound, HTTP, gift, button and sprite classes through one scene per test and
 * checks what they leave on the audio sources, the buttons and the console. RunFrames sleeps about
 * 16 ms per frame until no Invoke or coroutine is waiting, so fades, delays and requests finish
 * before the asserts. Output captures both console streams, and Ask answers the HTTP requests from
 * a local HttpListener. MonoBehaviour keeps its behaviours and waiters in static lists, so objects
 * from earlier tests stay in those lists and share every later frame.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine's state is global: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds its own scene on the stand-in engine, as the start does, and runs its frames.
public class JobTests
{
	/// <summary>
	/// The test keeps each source it builds so it can check isPlaying, volume, mute and loop on
	/// that source directly.
	/// </summary>
	AudioManager m_Audio;
	MusicController m_Music;
	SoundController m_Sound;
	AudioSource m_Original, m_Theme1, m_Theme2;
	/// <summary>
	/// These are the three sources with no clip on the Sound object, in creation order. Playing
	/// reads them in this order.
	/// </summary>
	AudioSource[] m_Sounds;

	public JobTests()
	{
		m_Audio = (AudioManager)new GameObject("Audio").AddComponent(typeof(AudioManager));
		GameObject music = new GameObject("Music");
		m_Original = Source(music, "Original");
		m_Music = (MusicController)music.AddComponent(typeof(MusicController));
		m_Theme1 = Source(new GameObject("Music1"), "Theme1");
		m_Theme2 = Source(new GameObject("Music2"), "Theme2");
		// The tests expect index 1 to reach Theme1 and index 2 to reach Theme2, so
		// PlayMusicByIndex counts from 1 over this array.
		m_Music.m_audioSource = new AudioSource[] { m_Theme1, m_Theme2 };
		GameObject sound = new GameObject("Sound");
		m_Sounds = new AudioSource[] { Source(sound, null), Source(sound, null), Source(sound, null) };
		m_Sound = (SoundController)sound.AddComponent(typeof(SoundController));
		m_Sound.m_SoundArray = Array.ConvertAll(new string[] { "Apple", "Banana", "Cherry", "Pear", "Watermelon", "Coins" },
			name => new AudioClip(name));
		new GameObject("UI").AddComponent(typeof(UIManager));
		// This frame runs Start on every behaviour that has not started yet, including behaviours
		// left over from earlier tests.
		MonoBehaviour.RunFrame();
	}

	static AudioSource Source(GameObject owner, string clip)
	{
		AudioSource source = (AudioSource)owner.AddComponent(typeof(AudioSource));
		source.clip = clip == null ? null : new AudioClip(clip);
		return source;
	}

	/// <summary>
	/// Time.time is read from a stopwatch at each frame, so the sleep is what moves WaitForSeconds
	/// and Invoke deadlines closer. At least one frame always runs.
	/// </summary>
	static void RunFrames()
	{
		do
			Thread.Sleep(16);
		while (MonoBehaviour.RunFrame());
	}

	/// <summary>
	/// Error is redirected as well as Out, so Debug.LogError lines end up in the result. The
	/// finally block restores both streams even when the action throws.
	/// </summary>
	static string Output(Action action)
	{
		StringWriter writer = new StringWriter();
		TextWriter output = Console.Out, error = Console.Error;
		Console.SetOut(writer);
		Console.SetError(writer);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(output);
			Console.SetError(error);
		}
		return writer.ToString();
	}

	/// <summary>
	/// An idle source shows as "-" and a playing one shows its clip name, for example
	/// "Apple,-,Coins". Play sets isPlaying only when a clip is set, so a playing source always has
	/// a clip.
	/// </summary>
	string Playing()
	{
		return string.Join(",", Array.ConvertAll(m_Sounds, s => s.isPlaying ? s.clip.name : "-"));
	}

	[Fact]
	public void MusicByIndexPlaysThatSourceAndStopsThePreviousOne()
	{
		m_Music.PlayMusicByIndex(1);
		// The flag is cleared between the two calls, so only the second call should start its
		// source without a loop.
		m_Music.m_bNeedLoop = false;
		m_Music.PlayMusicByIndex(2);
		Assert.False(m_Theme1.isPlaying);
		Assert.True(m_Theme2.isPlaying);
		Assert.Equal(0.35f, m_Theme2.volume);
		Assert.False(m_Theme2.loop);
	}

	[Fact]
	public void OriginalMusicPlaysTheMusicObjectsOwnSource()
	{
		// Original is the source on the Music object itself, not one of the m_audioSource entries.
		m_Music.PlayOriginalMusic();
		Assert.True(m_Original.isPlaying);
		Assert.True(m_Original.loop);
		Assert.Equal(0.35f, m_Original.volume);
	}

	[Fact]
	public void MusicVolumeIgnoresTinyChangesAndReplaysOnlyAboveATenth()
	{
		m_Music.PlayMusicByIndex(1);
		// The test expects 0.355 to be ignored because it is only 0.005 from 0.35. Next, 0.05
		// should only set the volume of the stopped source, while 0.6 should start it again. After
		// SetPause(false), 0.8 should change the volume but not resume playback.
		m_Audio.UpdateMusicVolume(0.355f);
		Assert.Equal(0.35f, m_Audio.m_MusicVolume);
		Assert.Equal(0.35f, m_Theme1.volume);
		m_Theme1.Stop();
		m_Audio.UpdateMusicVolume(0.05f);
		Assert.Equal(0.05f, m_Theme1.volume);
		Assert.False(m_Theme1.isPlaying);
		m_Audio.UpdateMusicVolume(0.6f);
		Assert.Equal(0.6f, m_Audio.m_MusicVolume);
		Assert.True(m_Theme1.isPlaying);
		m_Audio.SetPause(false);
		m_Audio.UpdateMusicVolume(0.8f);
		Assert.Equal(0.8f, m_Theme1.volume);
		Assert.False(m_Theme1.isPlaying);
	}

	[Fact]
	public void SoundsPlayedAfterASoundVolumeChangeTakeIt()
	{
		// The volume is set before the sound plays, so the source that PlaySoundByName picks
		// should already carry 0.4.
		m_Audio.UpdateSoundVolume(0.4f);
		m_Sound.PlaySoundByName("Apple");
		Assert.Equal(0.4f, m_Sounds[0].volume);
	}

	[Fact]
	public void MuteMutesAndUnmutesTheMusicSource()
	{
		m_Music.PlayMusicByIndex(1);
		m_Audio.SetMute(true);
		Assert.True(m_Theme1.mute);
		m_Audio.SetMute(false);
		Assert.False(m_Theme1.mute);
	}

	[Fact]
	public void PauseAndResumeChangeOnlyWhatIsNotInForce()
	{
		// The test expects SetPause(false) to pause and SetPause(true) to resume. A source stopped
		// by Stop should not be resumed.
		m_Music.PlayMusicByIndex(1);
		m_Audio.SetPause(false);
		Assert.False(m_Theme1.isPlaying);
		m_Audio.SetPause(true);
		Assert.True(m_Theme1.isPlaying);
		m_Theme1.Stop();
		m_Audio.SetPause(true);
		Assert.False(m_Theme1.isPlaying);
	}

	[Fact]
	public void SoundByNamePlaysOnTheFirstIdleSourceAtTheSoundVolume()
	{
		// Banana should take source 0 and Coins source 1, leaving source 2 idle.
		m_Audio.UpdateSoundVolume(0.7f);
		m_Sound.PlaySoundByName("Banana");
		m_Sound.PlaySoundByName("Coins");
		Assert.Equal("Banana,Coins,-", Playing());
		Assert.Equal(0.7f, m_Sounds[1].volume);
	}

	[Fact]
	public void SoundRulesFruitOnceCoinsTakenOverSilenceAndUnknownNames()
	{
		// Trace: the second Apple and the unknown name change nothing. The two Coins take sources
		// 1 and 2. Pear then takes over source 1 from a Coins. After Pear stops and both volumes
		// are set to 0, Cherry should not play.
		m_Sound.PlaySoundByName("Apple");
		m_Sound.PlaySoundByName("Apple");
		m_Sound.PlaySoundByName("Nothing");
		Assert.Equal("Apple,-,-", Playing());
		m_Sound.PlaySoundByName("Coins");
		m_Sound.PlaySoundByName("Coins");
		Assert.Equal("Apple,Coins,Coins", Playing());
		m_Sound.PlaySoundByName("Pear");
		Assert.Equal("Apple,Pear,Coins", Playing());
		m_Sound.StopSound(m_Sound.GetSoundClipByName("Pear"));
		m_Audio.UpdateSoundVolume(0);
		m_Audio.UpdateMusicVolume(0);
		m_Sound.PlaySoundByName("Cherry");
		Assert.Equal("Apple,-,Coins", Playing());
	}

	[Fact]
	public void StopSoundStopsEverySourceOfThatClipAndLogsANullClip()
	{
		// Coins lands on source 0, Apple on 1 and Coins on 2. Stopping Coins should clear sources
		// 0 and 2. An unknown name gives a null clip, which should be logged.
		m_Sound.PlaySoundByName("Coins");
		m_Sound.PlaySoundByName("Apple");
		m_Sound.PlaySoundByName("Coins");
		m_Sound.StopSound(m_Sound.GetSoundClipByName("Coins"));
		Assert.Equal("-,Apple,-", Playing());
		Assert.Contains("AudioClip Is Null!!!", Output(() => m_Sound.StopSound(m_Sound.GetSoundClipByName("Nothing"))));
	}

	[Fact]
	public void FadeTakesTheLastSoundDownAndStopsIt()
	{
		// With nothing playing, the fade should leave nothing waiting, so the first frame returns
		// false. Afterwards only Banana, the last sound played, should fade to 0 and stop, while
		// Apple keeps volume 1.
		m_Sound.FadeLastSound(0, 0.1f);
		Assert.False(MonoBehaviour.RunFrame());
		m_Sound.PlaySoundByName("Apple");
		m_Sound.PlaySoundByName("Banana");
		m_Sound.FadeLastSound(0, 0.2f);
		RunFrames();
		Assert.Equal("Apple,-,-", Playing());
		Assert.Equal(0f, m_Sounds[1].volume);
		Assert.Equal(1f, m_Sounds[0].volume);
	}

	// Asks a listener of the test's own, which answers reply (with {0} the query or form it was
	// sent) or never answers when reply is null; gives what reached success or fail.
	string Ask(string reply, WWWForm form = null, int status = 200)
	{
		// Binding to port 0 makes the system pick a free port. That port is then given to the
		// HttpListener.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add(url);
		listener.Start();
		// Only one request is taken. When reply is null the context is never answered, so the
		// client waits until waitTime runs out.
		listener.BeginGetContext(result =>
		{
			HttpListenerContext context = listener.EndGetContext(result);
			if (reply == null)
				return;
			// The query and the body are joined into one string, so a GET sends "?id=7" and a POST
			// sends its urlencoded form, such as "key=a+b".
			string sent = context.Request.Url.Query + new StreamReader(context.Request.InputStream).ReadToEnd();
			byte[] body = Encoding.UTF8.GetBytes(string.Format(reply, sent));
			context.Response.StatusCode = status;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}, null);
		string outcome = null, common = null;
		Action<string> onCommon = message => common = message;
		// The handler is removed after the run because the event lives on the shared
		// HttpRequest.Instance and would otherwise pile up across calls.
		HttpRequest.Instance.OnCommonLogic += onCommon;
		Action<string> success = message => outcome = "success " + message, fail = message => outcome = "fail " + message;
		m_Sound.StartCoroutine(form == null ? HttpRequest.Instance.Get(url, "?id=7", success, fail)
			: HttpRequest.Instance.Post(url, form, success, fail));
		Output(RunFrames);
		HttpRequest.Instance.OnCommonLogic -= onCommon;
		listener.Close();
		// Every outcome's message, the text after its first space, must also have reached
		// OnCommonLogic.
		Assert.Equal(outcome.Substring(outcome.IndexOf(' ') + 1), common);
		return outcome;
	}

	[Fact]
	public void ServerInfoReachesSuccessByGetAndPost()
	{
		// A reply of "Info|" followed by text should hand that text to success, for both GET and
		// POST.
		Assert.Equal("success ?id=7", Ask("Info|{0}"));
		WWWForm form = new WWWForm();
		form.AddField("key", "a b");
		Assert.Equal("success key=a+b", Ask("Info|{0}", form));
	}

	[Fact]
	public void ServerErrorsAndBadRepliesReachFail()
	{
		// "Error|-1" should map to a fixed message, and other codes should follow "ErrorSome Other
		// Error!". Replies containing "<br />" or "<html>" should reach fail with the raw reply
		// appended. A 500 status should fail even though the body starts with "Info|".
		Assert.Equal("fail ErrorThe SecretKey provided is different compared to the one in the database.", Ask("Error|-1"));
		Assert.Equal("fail ErrorSome Other Error!7", Ask("Error|7"));
		Assert.Equal("fail Some error in script!<br />x", Ask("<br />x"));
		Assert.Equal("fail Some Unknown error!<html>x", Ask("<html>x"));
		Assert.StartsWith("fail There was an error getting info: 500", Ask("Info|x", null, 500));
	}

	[Fact]
	public void NoAnswerWithinWaitTimeFails()
	{
		// The short wait makes the unanswered request fail quickly. The finally block sets it back
		// to 10 because the instance is shared with later tests.
		HttpRequest.Instance.waitTime = 0.3f;
		try
		{
			Assert.Equal("fail An error occured while retrieving data from server.", Ask(null));
		}
		finally
		{
			HttpRequest.Instance.waitTime = 10;
		}
	}

	[Fact]
	public void GiftKeepsItsIdentifiersAndFiresTheirEventsInOrder()
	{
		string fired = "";
		Action<string> key = v => fired += "key " + v + ";", user = v => fired += "user " + v + ";", cd = v => fired += "cd " + v + ";";
		// The events are static, so the handlers are removed again after the constructor fires
		// them in key, user, cd order.
		GiftModuleIDClass.OnSetGameUniqueKeyId += key;
		GiftModuleIDClass.OnSetUserUniqueID += user;
		GiftModuleIDClass.OnSetRedeemCDKey += cd;
		GiftModuleIDClass gift = new GiftModuleIDClass("G", "U", "C");
		GiftModuleIDClass.OnSetGameUniqueKeyId -= key;
		GiftModuleIDClass.OnSetUserUniqueID -= user;
		GiftModuleIDClass.OnSetRedeemCDKey -= cd;
		Assert.Equal("key G;user U;cd C;", fired);
		Assert.Equal("G U C", gift.GiftModule_GameUniqueKeyId + " " + gift.UserUniqueID + " " + gift.RedeemCDKey);
	}

	static void Input(UIButton button, POINTER_INFO.INPUT_EVENT evt)
	{
		POINTER_INFO ptr = new POINTER_INFO();
		ptr.evt = evt;
		button.OnInput(ref ptr);
	}

	[Fact]
	public void ActionButtonSetsTheRayState()
	{
		// A repeat button that is ACTIVE should switch the ray to Constant on a tap, and back to
		// Inactive on the next tap.
		UIActionBtn repeat = UIActionBtn.Create("Repeat", new Vector3(1, 2, 3));
		repeat.repeat = true;
		repeat.controlState = CONTROL_STATE.ACTIVE;
		Input(repeat, POINTER_INFO.INPUT_EVENT.TAP);
		Assert.Equal(UIManager.RAY_ACTIVE_STATE.Constant, UIManager.instance.RayActive);
		Input(repeat, POINTER_INFO.INPUT_EVENT.TAP);
		Assert.Equal(UIManager.RAY_ACTIVE_STATE.Inactive, UIManager.instance.RayActive);
		// A single button should leave the ray Inactive on press and set it to Momentary on tap.
		// Once deleted, a press should leave it NORMAL, unlike the base OnInput, which sets
		// ACTIVE. Create should place the position and rotation.
		UIActionBtn single = UIActionBtn.Create("Action", new Vector3(1, 2, 3), new Quaternion(0, 1, 0, 0));
		Input(single, POINTER_INFO.INPUT_EVENT.PRESS);
		Assert.Equal(UIManager.RAY_ACTIVE_STATE.Inactive, UIManager.instance.RayActive);
		Input(single, POINTER_INFO.INPUT_EVENT.TAP);
		Assert.Equal(UIManager.RAY_ACTIVE_STATE.Momentary, UIManager.instance.RayActive);
		single.deleted = true;
		Input(single, POINTER_INFO.INPUT_EVENT.PRESS);
		Assert.Equal(CONTROL_STATE.NORMAL, single.controlState);
		Assert.Equal(new Vector3(1, 2, 3), single.transform.position);
		Assert.Equal(new Quaternion(0, 1, 0, 0), single.transform.rotation);
	}

	/// <summary>
	/// The result is everything printed by the tap and by the frames it schedules, such as the
	/// OpenURL line.
	/// </summary>
	static string Tap(UIBtnWWW link)
	{
		return Output(() =>
		{
			Input(link, POINTER_INFO.INPUT_EVENT.TAP);
			RunFrames();
		});
	}

	[Fact]
	public void LinkOpensItsUrlAfterTheDelayOnlyWhenEnabledShownAndKept()
	{
		UIBtnWWW link = UIBtnWWW.Create("Link", new Vector3(0, 0, 0));
		link.URL = "http://localhost/page";
		// The delay of 0.2 s should pass in Time before OpenURL is logged. A disabled, hidden or
		// deleted link should print nothing.
		link.delay = 0.2f;
		float tapped = Time.time;
		Assert.Equal("OpenURL http://localhost/page", Tap(link).Trim());
		Assert.True(Time.time - tapped >= 0.2f);
		link.controlIsEnabled = false;
		Assert.Equal("", Tap(link));
		link.controlIsEnabled = true;
		link.Hide(true);
		Assert.Equal("", Tap(link));
		link.Hide(false);
		link.deleted = true;
		Assert.Equal("", Tap(link));
	}

	[Fact]
	public void LinkCopiesTheUrlOnlyWithTheSettingsFlag()
	{
		UIBtnWWW link = UIBtnWWW.Create("Link", new Vector3(0, 0, 0));
		UIBtnWWW other = UIBtnWWW.Create("Other", new Vector3(0, 0, 0));
		other.URL = "http://localhost/other";
		// Dropping Settings from the flags should leave URL null. The one-argument Copy passes
		// All, so the URL is copied.
		link.Copy(other, ControlCopyFlags.All & ~ControlCopyFlags.Settings);
		Assert.Null(link.URL);
		link.Copy(other);
		Assert.Equal("http://localhost/other", link.URL);
	}

	[Fact]
	public void MirrorTellsAChangedSpriteAndMarksItsUvs()
	{
		// Mirror records the settings. An unchanged sprite should report no change and keep its
		// UVs. A new pixelDimensions, and after mirroring again a lowerLeftPixel x moved from 1 to
		// 5, should each be detected and clear uvsInitialized.
		SimpleSprite sprite = (SimpleSprite)new GameObject("Sprite").AddComponent(typeof(SimpleSprite));
		SimpleSpriteMirror mirror = new SimpleSpriteMirror();
		sprite.lowerLeftPixel = new Vector2(1, 2);
		mirror.Mirror(sprite);
		Assert.False(mirror.DidChange(sprite));
		Assert.True(sprite.uvsInitialized);
		sprite.pixelDimensions = new Vector2(3, 4);
		Assert.True(mirror.DidChange(sprite));
		Assert.False(sprite.uvsInitialized);
		mirror.Mirror(sprite);
		sprite.uvsInitialized = true;
		sprite.lowerLeftPixel = new Vector2(5, 2);
		Assert.True(mirror.DidChange(sprite));
		Assert.False(sprite.uvsInitialized);
	}
}
