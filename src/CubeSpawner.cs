using UnityEngine;
using System.Collections;

/// <summary>
/// Simple class producing cubes every 'interval' seconds
/// </summary>
[AddComponentMenu("")]
public class CubeSpawner : MonoBehaviour
{
	/// <summary>
	/// A cube prefab
	/// </summary>
	public Transform CubePrefab;

	/// <summary>
	/// Interval, in seconds, between cube creations
	/// </summary>
	public float Interval = 0.5f;

	// Use this for initialization
	void Start ()
	{
		// With no prefab assigned, no coroutine starts and nothing is ever spawned.
		if (CubePrefab == null)
			return;

		StartCoroutine (SpawnCube ());
	}

	private IEnumerator SpawnCube ()
	{
		float timer = 0f;
		while (true) {
			timer += Time.deltaTime;
			// Resetting to 0 drops any overshoot, and at most one cube spawns per frame: Interval
			// 0.5 at 60 fps spawns about every 31 frames.
			if (timer > Interval) {
				timer = 0f;
				Instantiate (CubePrefab, transform.position, Random.rotationUniform);
			}
			yield return null;
		}
	}
}
