/*
 * Represents the mouse button with the given id as an IInput. The position is read from
 * Input.mousePosition, without z, on each call, while the constructor passes the press position to
 * BaseInput.
 */
using UnityEngine;


public class MouseInput : BaseInput {
	private int id;

	public MouseInput(int id, CameraInputHandler camera) : base(new Vector2(Input.mousePosition.x, Input.mousePosition.y), camera) {
		this.id = id;
	}

	public override int getId() {
		return id;
	}

	public override Vector2 GetPosition() {
		return new Vector2(Input.mousePosition.x, Input.mousePosition.y);
	}
}
