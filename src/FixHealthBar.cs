/*
 * Every LateUpdate restores the world rotation captured in Awake, so the object never turns with
 * its parent.
 */
using UnityEngine;

public class FixHealthBar : MonoBehaviour
{
    private Quaternion rotation;

	void Awake()
	{
		rotation = transform.rotation;
	}

	void LateUpdate()
	{
        transform.rotation = rotation;
	}
}
