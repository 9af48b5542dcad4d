// The start: does the engine's part. It builds the scene on the stand-in engine in stubs/, runs
// its frames and takes one typed command a line, each reaching its job through the real classes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using UnityEngine;

/// <summary>
/// Run starts the HTTP coroutines on this empty behaviour. StartCoroutine steps a routine once
/// right away, and the frame loop in Main steps it afterwards.
/// </summary>
class Host : MonoBehaviour
{
}

static class Program
{
	/// <summary>
	/// The usage text is printed when a line is empty, starts with an unknown command, or has too
	/// few words.
	/// </summary>
	const string Usage = "commands: music N | original | musicvolume V | soundvolume V | mute true|false | play true|false"
		+ " | sound NAME | stop NAME | fade VOLUME SECONDS | get URL [PARAM] | post URL [NAME=VALUE ...]"
		+ " | gift GAMEKEY USER CDKEY | press|release|tap Action|Repeat|Link | link URL | sprite X Y W H";

	// The words each command needs, its own included.
	static Dictionary<string, int> s_Words = new Dictionary<string, int> {
		{ "music", 2 }, { "original", 1 }, { "musicvolume", 2 }, { "soundvolume", 2 }, { "mute", 2 }, { "play", 2 },
		{ "sound", 2 }, { "stop", 2 }, { "fade", 3 }, { "get", 2 }, { "post", 2 }, { "gift", 4 },
		{ "press", 2 }, { "release", 2 }, { "tap", 2 }, { "link", 2 }, { "sprite", 5 } };

	/// <summary>
	/// This list holds every source made by Source, in creation order: Original, Theme1, Theme2,
	/// then the three sources with no clip on Sound. Main prints all of them after each command.
	/// </summary>
	static List<AudioSource> s_Sources = new List<AudioSource>();
	/// <summary>
	/// Buttons are keyed by the word after press, release or tap. An unknown name throws
	/// KeyNotFoundException, which Main logs.
	/// </summary>
	static Dictionary<string, UIButton> s_Buttons = new Dictionary<string, UIButton>();
	static Host s_Host;
	static SimpleSprite s_Sprite;
	/// <summary>
	/// The mirror lives across commands, so each sprite command's DidChange compares against what
	/// the previous one mirrored.
	/// </summary>
	static SimpleSpriteMirror s_Mirror = new SimpleSpriteMirror();

	/// <summary>
	/// A null clip gives a source that Play cannot start, because AudioSource.Play sets isPlaying
	/// only when a clip is set.
	/// </summary>
	static AudioSource Source(GameObject owner, string clip)
	{
		AudioSource source = (AudioSource)owner.AddComponent(typeof(AudioSource));
		source.clip = clip == null ? null : new AudioClip(clip);
		s_Sources.Add(source);
		return source;
	}

	/// <summary>
	/// With the invariant culture, "0.5" parses the same under any locale. A bad word throws
	/// FormatException, which Main logs.
	/// </summary>
	static float Number(string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	static void Main()
	{
		// AddComponent runs each behaviour's Awake at once, but Start waits for the first
		// RunFrame.
		new GameObject("Audio").AddComponent(typeof(AudioManager));
		GameObject music = new GameObject("Music");
		Source(music, "Original");
		MusicController musicController = (MusicController)music.AddComponent(typeof(MusicController));
		musicController.m_audioSource = new AudioSource[] {
			Source(new GameObject("Music1"), "Theme1"), Source(new GameObject("Music2"), "Theme2") };
		GameObject sound = new GameObject("Sound");
		// Three sources with no clip give the sounds at most three sources to play on at once.
		for (int i = 0; i < 3; i++)
			Source(sound, null);
		SoundController soundController = (SoundController)sound.AddComponent(typeof(SoundController));
		soundController.m_SoundArray = Array.ConvertAll(new string[] { "Apple", "Banana", "Cherry", "Pear", "Watermelon", "Coins" },
			name => new AudioClip(name));
		new GameObject("UI").AddComponent(typeof(UIManager));
		s_Buttons["Action"] = UIActionBtn.Create("Action", new Vector3(0, 0, 0));
		s_Buttons["Repeat"] = UIActionBtn.Create("Repeat", new Vector3(0, -1, 0));
		s_Buttons["Repeat"].repeat = true;
		s_Buttons["Link"] = UIBtnWWW.Create("Link", new Vector3(0, -2, 0));
		s_Sprite = (SimpleSprite)new GameObject("Sprite").AddComponent(typeof(SimpleSprite));
		s_Host = (Host)new GameObject("Host").AddComponent(typeof(Host));
		GiftModuleIDClass.OnSetGameUniqueKeyId += value => Console.WriteLine("OnSetGameUniqueKeyId " + value);
		GiftModuleIDClass.OnSetUserUniqueID += value => Console.WriteLine("OnSetUserUniqueID " + value);
		GiftModuleIDClass.OnSetRedeemCDKey += value => Console.WriteLine("OnSetRedeemCDKey " + value);
		HttpRequest.Instance.OnCommonLogic += message => Console.WriteLine("OnCommonLogic " + message);
		// This first frame runs every Start before the first command is read.
		MonoBehaviour.RunFrame();

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// RemoveEmptyEntries drops repeated spaces, so "music  1" still counts as two words.
			// Only spaces split words.
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			int words;
			if (w.Length == 0 || !s_Words.TryGetValue(w[0], out words) || w.Length < words)
			{
				Console.WriteLine(Usage);
				continue;
			}
			// Parse errors and bad button names are logged to the error stream. The frames after
			// the command still run.
			try
			{
				Run(w);
			}
			catch (Exception e)
			{
				Debug.LogError(e.Message);
			}
			// At least one frame always runs, and a fade or HTTP request keeps input blocked until
			// it stops waiting. Each frame waits about 16 ms.
			do
				Thread.Sleep(16);
			while (MonoBehaviour.RunFrame());
			foreach (AudioSource source in s_Sources)
				Console.WriteLine("  {0} {1} {2} volume {3} mute {4} loop {5}", source.name, source.clip == null ? "-" : source.clip.name,
					source.isPlaying ? "playing" : "idle", source.volume.ToString("0.###", CultureInfo.InvariantCulture), source.mute, source.loop);
			// RayActive shows what a press or tap on Action or Repeat did.
			Console.WriteLine("  RayActive " + UIManager.instance.RayActive);
		}
	}

	static void Run(string[] w)
	{
		switch (w[0])
		{
		// The index is parsed but not range-checked here. The tests use 1 for Theme1 and 2 for
		// Theme2.
		case "music": MusicController.m_pIns.PlayMusicByIndex(int.Parse(w[1])); break;
		case "original": MusicController.m_pIns.PlayOriginalMusic(); break;
		case "musicvolume": AudioManager.m_pIns.UpdateMusicVolume(Number(w[1])); break;
		case "soundvolume": AudioManager.m_pIns.UpdateSoundVolume(Number(w[1])); break;
		case "mute": AudioManager.m_pIns.SetMute(bool.Parse(w[1])); break;
		case "play": AudioManager.m_pIns.SetPause(bool.Parse(w[1])); break;
		case "sound": SoundController.m_pIns.PlaySoundByName(w[1]); break;
		// An unknown name gives a null clip, which the tests expect StopSound to log.
		case "stop": SoundController.m_pIns.StopSound(SoundController.m_pIns.GetSoundClipByName(w[1])); break;
		case "fade": SoundController.m_pIns.FadeLastSound(Number(w[1]), Number(w[2])); break;
		case "get":
			// When the parameter is left out, an empty string is passed.
			s_Host.StartCoroutine(HttpRequest.Instance.Get(w[1], w.Length > 2 ? w[2] : "", Success, Fail));
			break;
		case "post":
			WWWForm form = new WWWForm();
			// Each word is split at its first '=', so "a=b=c" gives field a with value "b=c". A
			// word with no '=' becomes a field with an empty value.
			for (int i = 2; i < w.Length; i++)
			{
				int eq = w[i].IndexOf('=');
				form.AddField(eq < 0 ? w[i] : w[i].Substring(0, eq), eq < 0 ? "" : w[i].Substring(eq + 1));
			}
			s_Host.StartCoroutine(HttpRequest.Instance.Post(w[1], form, Success, Fail));
			break;
		// Constructing the object is enough to fire the three events that Main subscribed to.
		case "gift": new GiftModuleIDClass(w[1], w[2], w[3]); break;
		case "link":
			// The URL arrives through Copy(SpriteRoot), which passes All and so includes Settings.
			// Each link command leaves one more LinkSource button in the scene.
			UIBtnWWW other = UIBtnWWW.Create("LinkSource", new Vector3(0, 0, 0));
			other.URL = w[1];
			s_Buttons["Link"].Copy(other);
			break;
		case "sprite":
			s_Sprite.lowerLeftPixel = new Vector2(Number(w[1]), Number(w[2]));
			s_Sprite.pixelDimensions = new Vector2(Number(w[3]), Number(w[4]));
			// DidChange runs before Mirror so it compares against the previous sprite command. The
			// uvsInitialized value printed is the one read after DidChange.
			Console.WriteLine("DidChange " + s_Mirror.DidChange(s_Sprite) + " uvsInitialized " + s_Sprite.uvsInitialized);
			s_Mirror.Mirror(s_Sprite);
			break;
		default:
			// Only press, release and tap reach this branch, because s_Words rejects any other
			// command. Anything that is not press or release becomes TAP.
			POINTER_INFO ptr = new POINTER_INFO();
			ptr.evt = w[0] == "press" ? POINTER_INFO.INPUT_EVENT.PRESS
				: w[0] == "release" ? POINTER_INFO.INPUT_EVENT.RELEASE : POINTER_INFO.INPUT_EVENT.TAP;
			s_Buttons[w[1]].OnInput(ref ptr);
			break;
		}
	}

	static void Success(string message)
	{
		Console.WriteLine("success: " + message);
	}

	static void Fail(string message)
	{
		Console.WriteLine("fail: " + message);
	}
}
