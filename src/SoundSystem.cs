/*
 * Loads every sound effect and music track once into static caches of players keyed by name, then
 * plays or stops them by that same name. Init and InitBGM must run before any play or stop call,
 * because lookups use the indexer and an unknown name throws KeyNotFoundException. isMute silences
 * only the effects.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core.Audio;

namespace RollInTheHole_Vita
{
	public class SoundSystem
	{
		/// <summary>
		/// Keys are the file names without folder or extension; the .wav or .mp3 suffix is added
		/// when loading.
		/// </summary>
		public static Dictionary <string, SoundPlayer> SoundCache = new Dictionary <string, SoundPlayer>();
		public static Dictionary <string, BgmPlayer> BGMSoundCache = new Dictionary <string, BgmPlayer>();
		
		public static string currentBGM = "";
		
		public static bool isMute = false;
		
		/// <summary>
		/// Calling Init twice throws ArgumentException, because preloadSound uses Dictionary.Add
		/// and every name is already present.
		/// </summary>
		public static void Init()
		{
			preloadSound("bez_odbicia");
			preloadSound("counter -");
			preloadSound("duze_odbicie");
			preloadSound("gravity_change");
			preloadSound("humanoid_shoot_bubble_1");
			preloadSound("level_complete_hole_v2");
			preloadSound("menu_clik");
			preloadSound("menu_map_change_v1");
			preloadSound("new_malpa_escape -");
			preloadSound("new_zima_kreciola");
			preloadSound("player_injury_04");
			preloadSound("pucharek -");
			preloadSound("rolling_blades_v2");
			preloadSound("score");
			preloadSound("star");
			preloadSound("switch");
			preloadSound("ufo_beam_suck");
			preloadSound("ufo_flying_v4");
			preloadSound("yuhu_02");
			preloadSound("yuhu_03");
			preloadSound("yuhu_09");
			preloadSound("yuhu_end");
			preloadSound("zwykle_odbicie");
		}
		
		public static void InitBGM()
		{
			preloadBGM("intro -");
			preloadBGM("panda_kosmos_theme -");
			preloadBGM("lost_lollipop_03");
		}
		
		public static void preloadBGM(string name)
		{
			Bgm bgm = new Bgm("/Application/data/sounds/" + name + ".mp3");
			BgmPlayer bgmS = bgm.CreatePlayer();
			BGMSoundCache.Add(name, bgmS);
		}
		
		public static void preloadSound(string name)
		{
			Sound sound = new Sound("/Application/data/sounds/" + name + ".wav");
			SoundPlayer soundS = sound.CreatePlayer();
			SoundCache.Add(name, soundS);
		}
		
		/// <summary>
		/// Reuses the one cached player per name, so the volume and loop set here also stay in
		/// place for that sound's next play.
		/// </summary>
		public static void PlaySound(string name, float volume = 1.0f, bool loop = false)
		{
			if (isMute) {
				return;
			}
			SoundPlayer sound = SoundCache[name];
			sound.Volume = volume;
			sound.Loop = loop;
			sound.Play();
		}
		
		/// <summary>
		/// Music loops by default and, unlike PlaySound, this does not check isMute.
		/// </summary>
		public static void PlayBGMSound(string name, float volume = 1.0f, bool loop = true)
		{
			BgmPlayer sound = BGMSoundCache[name];
			sound.Volume = volume;
			sound.Loop = loop;
			sound.Play();
		}
		
		public static BgmPlayer BGMPlayer;
		
		
		public static void Stop(string name)
		{
			SoundCache[name].Stop();
		}
		
		public static void StopBGM(string name)
		{
			BGMSoundCache[name].Stop();
		}
	}
}
