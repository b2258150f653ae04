using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

// The non-prefab assets the scenes share: the audio mixer (Resources "Mixers/AudioMixer") with its groups, snapshots
// and exposed volumes, and blank audio clips (art and sound are not here).
public static class Assets {
	private static AudioMixer mixer;
	private static readonly Dictionary<string, AudioMixerGroup> groups = new Dictionary<string, AudioMixerGroup>();

	public static void Register() {
		Engine.RegisterAsset("Mixers/AudioMixer", () => {
			mixer = new AudioMixer("AudioMixer");
			groups.Clear();
			mixer.AddSnapshot("Default");
			mixer.AddSnapshot("Lowpass");
			mixer.DeclareFloat("musicVol", 0f);
			mixer.DeclareFloat("sfxVol", 0f);
			// FadeAudio's music layers ("[name]Vol"): silent until faded in (menus, panels, lobby, quads, the match's loops, drumrolls)
			foreach (string layer in new[] { "MainMenu", "OptionsMenu", "CreditsMenu", "CustomMenu", "FavesMenu", "SavesMenu", "CreateFaveMenu",
				"EditFaveMenu", "StageSelectMenu", "PartyMenu", "PresetMenu", "Lobby", "BgLoops", "Drumroll" }) {
				mixer.DeclareFloat(layer + "Vol", -80f);
			}
			for (int i = 0; i < 4; i++) {
				mixer.DeclareFloat("Panel" + i + "Vol", -80f);
				mixer.DeclareFloat("PlayerQuad" + i + "Vol", -80f);
				for (int j = 0; j < 4; j++) {
					mixer.DeclareFloat("Player" + i + "Loop" + j + "Vol", -80f);
				}
			}
			// sudden death's music: turned full up when it triggers (TriggerSuddenDeath), then only faded out
			mixer.DeclareFloat("SuddenDeathVol", 0f);
			return mixer;
		});
	}

	public static AudioMixer Mixer {
		get { return (AudioMixer)Resources.Load("Mixers/AudioMixer"); }
	}

	public static AudioMixerGroup Group(string name) {
		AudioMixer m = Mixer;
		AudioMixerGroup group;
		if (!groups.TryGetValue(name, out group)) {
			group = m.AddGroup(name);
			groups[name] = group;
		}
		return group;
	}

	public static AudioClip Clip(string name, float seconds = 1f) {
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}

	public static AudioClip[] Clips(string name, int count, float seconds = 1f) {
		AudioClip[] clips = new AudioClip[count];
		for (int i = 0; i < count; i++) {
			clips[i] = Clip(name + i, seconds);
		}
		return clips;
	}
}
