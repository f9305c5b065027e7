using UnityEngine;

/// <summary>
/// Reads one pointer: mouse button 0, which the first touch also drives.
/// </summary>
public static class InputUtil
{
	/// <summary>
	/// True on the frame the pointer goes down. Buttons here are pressed by calls, never by
	/// touches, so no press lands on the UI and allowOverUI changes nothing.
	/// </summary>
	public static bool StartInputInWorld(bool allowOverUI)
	{
		return Input.GetMouseButtonDown(0);
	}

	/// <summary>
	/// The pointer in screen pixels.
	/// </summary>
	public static Vector2 InputPosition()
	{
		return Input.mousePosition;
	}

	/// <summary>
	/// True while the pointer is held down.
	/// </summary>
	public static bool MoveInput()
	{
		return Input.GetMouseButton(0);
	}

	/// <summary>
	/// True once the pointer is no longer held: on its release frame and after.
	/// </summary>
	public static bool EndInput()
	{
		return !Input.GetMouseButton(0);
	}
}
