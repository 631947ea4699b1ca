using UnityEngine;

namespace FlyingWormConsole3 {

	/// <summary>
	/// Null class in release builds to save any slight overhead.
    /// </summary>

	public class ConsoleProRemoteServer : MonoBehaviour {

		// These are here so that Window scripts in builds will compile ok
		public bool useNATPunch = false;
		public int port = 51000;

		/// <summary>
		/// This class starts no server; Awake only logs, and port and useNATPunch are never read
		/// here.
		/// </summary>
		public void Awake () {
			Debug.Log("Console Pro Remote Server is disabled in release mode, please use a Development build or define DEBUG to use it");
		}
		
	}

}
