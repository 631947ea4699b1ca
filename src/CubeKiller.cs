using UnityEngine;

/// <summary>
/// Simple class, which destroys everything that happens to step into trigger
/// </summary>
[AddComponentMenu("")]
public class CubeKiller : MonoBehaviour
{
	private void OnTriggerEnter (Collider other)
	{
		// Destroys the whole GameObject of any collider that enters, not only spawned cubes.
		Destroy (other.gameObject);
	}
}
