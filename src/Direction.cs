/*
 * Tracks one of four Dir values, turns it clockwise, and maps it to a world-space unit vector and
 * to a Y-axis Euler heading for the player.
 */
using UnityEngine;

public class Direction {
	public Dir direction;

	public Direction() {
		this.direction = Dir.Up;	
	}

	public Direction(Dir startDir) {
		this.direction = startDir;
	}

	/// <summary>
	/// The Y angle is 90 for Up, 180 for Right, 270 for Down and 360 (the same as 0) for Left.
	/// </summary>
	public Vector3 getPlayerHeading() {
		Vector3 heading = new Vector3 (0.0f, 0.0f, 0.0f);
		if (direction.Equals(Dir.Up)) {
			heading.y = 90f;
		} else if (direction.Equals(Dir.Right)) {
			heading.y = 180f;
		} else if (direction.Equals(Dir.Left)) {
			heading.y = 360f;
		} else { //Down
			heading.y = 270f;
		}
		return heading;
	}

	/// <summary>
	/// Steps clockwise through Up, Right, Down, Left and back to Up, stores the result and returns
	/// it; for example, Up becomes Right.
	/// </summary>
	public Dir rotateDirection() {
		switch(this.direction){
		case Dir.Up:
			this.direction = Dir.Right;
			break;
		case Dir.Right:
			this.direction = Dir.Down;
			break;
		case Dir.Down:
			this.direction = Dir.Left;
			break;
		case Dir.Left:
			this.direction = Dir.Up;
			break;
		default:
			Debug.LogError("Direction: Unknown Direction-rotation.");
			break;
		}
		return direction;
	}
		
	public Dir getDirection() {
		return this.direction;
	}

	public override string ToString() {
		return "Current direction: " + this.direction.ToString ();
	}

	/// <summary>
	/// Up maps to +X, Right to -Z, Down to -X and Left to +Z; any other value logs an error and
	/// returns zero.
	/// </summary>
	public Vector3 getVectorDirection() {
		Vector3 vector3dir = Vector3.zero;
		switch (this.direction) {
		case Dir.Up:
			vector3dir = Vector3.right;
			break;
		case Dir.Right:
			vector3dir = Vector3.back;
			break;
		case Dir.Down:
			vector3dir = Vector3.left;
			break;
		case Dir.Left:
			vector3dir = Vector3.forward;
			break;
		default:
			Debug.LogError ("Direction: Unknown Vector3 Direction Transformation.");
			break;		
		}
		return vector3dir;
	}

	/// <summary>
	/// Uses the same mapping on d and leaves the stored direction unchanged.
	/// </summary>
	public Vector3 getVectorDirection(Dir d) {
		Vector3 vector3dir = Vector3.zero;
		switch (d) {
		case Dir.Up:
			vector3dir = Vector3.right;
			break;
		case Dir.Right:
			vector3dir = Vector3.back;
			break;
		case Dir.Down:
			vector3dir = Vector3.left;
			break;
		case Dir.Left:
			vector3dir = Vector3.forward;
			break;
		default:
			Debug.LogError ("Direction1: Unknown Vector3 Direction Transformation.");
			break;		
		}
		return vector3dir;
	}

	/// <summary>
	/// Inverse of getVectorDirection; Vector3.Equals compares components exactly, so any other
	/// vector logs an error and yields Up.
	/// </summary>
	public Dir getDirection(Vector3 d) {
		if (d.Equals (Vector3.right)) {
			return Dir.Up;
		} else if (d.Equals (Vector3.left)) {
			return Dir.Down;
		} else if (d.Equals (Vector3.back)) {
			return Dir.Right;
		} else if (d.Equals (Vector3.forward)) {
			return Dir.Left;
		}

		Debug.LogError ("Error: Unknown Dir transformation");

		return Dir.Up;
	}
}
