/*
 * Holds a lit flag and raises onLit with the new value on every assignment.
 */
using SYLALIAUnityEvents;
using UnityEngine;

public class EnvironmentDetail : MonoBehaviour
{
	public SYLALIAUnityEvent<bool> onLit;

	private bool lit;

	public bool Lit
	{
		get
		{
			return lit;
		}
		set
		{
			lit = value;
			onLit?.Invoke(value);
		}
	}

	private void Start()
	{
	}
}
