// Stand-in for Prime31 Play Game Services (Google Play Games for Android): a local sign-in service.
// Sign-in always succeeds as "LocalPlayer"; achievements are kept in memory and printed; snapshots (saved
// games) are files "<SnapshotFolder>/<name>.bin". Events are raised synchronously inside the calls.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Prime31
{
	public class GPGSnapshot
	{
		public byte[] data;
		public bool hasDataAvailable;
	}

	public static class GPGManager
	{
		public static event Action<string> authenticationSucceededEvent;
		public static event Action<string> authenticationFailedEvent;
		public static event Action userSignedOutEvent;
		public static event Action<GPGSnapshot> loadSnapshotSucceededEvent;

		internal static void RaiseAuthenticationSucceeded(string player) { if (authenticationSucceededEvent != null) authenticationSucceededEvent(player); }
		internal static void RaiseUserSignedOut() { if (userSignedOutEvent != null) userSignedOutEvent(); }
		internal static void RaiseLoadSnapshotSucceeded(GPGSnapshot s) { if (loadSnapshotSucceededEvent != null) loadSnapshotSucceededEvent(s); }
	}

	public static class PlayGameServices
	{
		const string LocalPlayerName = "LocalPlayer";

		static bool signedIn;
		static readonly List<string> unlocked = new List<string>();

		/// <summary>Where snapshots go: the folder "<prefs file name>-snapshots" beside the PlayerPrefs file
		/// (a test with its own prefs file has its own "cloud").</summary>
		static string SnapshotFolder
		{
			get
			{
				string prefs = Path.GetFullPath(PlayerPrefs.FilePath);
				return Path.Combine(Path.GetDirectoryName(prefs), Path.GetFileNameWithoutExtension(prefs) + "-snapshots");
			}
		}

		public static bool isSignedIn() { return signedIn; }

		public static void authenticate() { SignIn(); }

		public static void attemptSilentAuthentication() { SignIn(); }

		static void SignIn()
		{
			signedIn = true;
			Debug.Log("[PlayGames] signed in as " + LocalPlayerName);
			GPGManager.RaiseAuthenticationSucceeded(LocalPlayerName);
		}

		public static void signOut()
		{
			signedIn = false;
			Debug.Log("[PlayGames] signed out");
			GPGManager.RaiseUserSignedOut();
		}

		/// <summary>
		/// showsCompletionNotification is ignored, so unlocking only records the id and logs it;
		/// the Play Games service would also show a completion notification.
		/// </summary>
		public static void unlockAchievement(string achievementId, bool showsCompletionNotification = true)
		{
			if (string.IsNullOrEmpty(achievementId)) return;
			if (!unlocked.Contains(achievementId)) unlocked.Add(achievementId);
			Debug.Log("[PlayGames] achievement unlocked " + achievementId);
		}

		/// <summary>
		/// Only logs the unlocked ids, while the Play Games service opens its achievements screen.
		/// </summary>
		public static void showAchievements()
		{
			Debug.Log("[PlayGames] achievements: " + (unlocked.Count == 0 ? "(none)" : string.Join(", ", unlocked.ToArray())));
		}

		/// <summary>
		/// createIfMissing and description are ignored, so the file is always created or
		/// overwritten, and a write error is only logged, with no event raised.
		/// </summary>
		public static void saveSnapshot(string snapshotName, bool createIfMissing, byte[] data, string description)
		{
			string path = SnapshotPath(snapshotName);
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllBytes(path, data ?? new byte[0]);
				Debug.Log("[PlayGames] snapshot saved " + snapshotName + " (" + (data == null ? 0 : data.Length) + " bytes)");
			}
			catch (Exception e)
			{
				Debug.Log("[PlayGames] snapshot " + snapshotName + " not saved: " + e.Message);
			}
		}

		/// <summary>Raises loadSnapshotSucceededEvent (hasDataAvailable false when nothing was saved).</summary>
		public static void loadSnapshot(string snapshotName)
		{
			GPGSnapshot snapshot = new GPGSnapshot();
			try
			{
				string path = SnapshotPath(snapshotName);
				if (File.Exists(path))
				{
					snapshot.data = File.ReadAllBytes(path);
					snapshot.hasDataAvailable = true;
				}
			}
			catch (Exception e)
			{
				Debug.Log("[PlayGames] snapshot " + snapshotName + " not loaded: " + e.Message);
				return;
			}
			Debug.Log("[PlayGames] snapshot loaded " + snapshotName + (snapshot.hasDataAvailable ? " (" + snapshot.data.Length + " bytes)" : " (no data)"));
			GPGManager.RaiseLoadSnapshotSucceeded(snapshot);
		}

		static string SnapshotPath(string snapshotName)
		{
			string safe = snapshotName ?? "default";
			foreach (char c in Path.GetInvalidFileNameChars()) safe = safe.Replace(c, '_');
			return Path.Combine(SnapshotFolder, safe + ".bin");
		}
	}
}
