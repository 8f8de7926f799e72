/*
 * Update runs each frame. While inThrow is set it calls Aim, and after Throw it drives sweeping of
 * sweptStone until the turn passes. wasDown keeps last frame's button state, so presses and
 * releases are read as edges. StartThrow must run before Aim, since it sets stone, the arrow
 * origin and inThrow. Throw clears stone and hands it to sweptStone.
 */
using UnityEngine;

/// <summary>
/// The player at this device: drags the direction arrow to aim, sets spin on the slider,
/// throws on release when the arrow is long enough, then holds a touch to sweep the thrown stone.
/// </summary>
public class CHumanPlayer : CPlayerBase {
	/// <summary>
	/// Distance range handed to arrow.worldPosition when the arrow is turned into the throw target.
	/// </summary>
	public float minWorldDistance = 20;
	public float maxWorldDistance = 34;
	public float maxSpinDisplacement = 1;

	ArrowController arrow;
	CStone sweptStone;
	bool aiming;
	bool wasDown;

	public void Init(CMatchController match, ArrowController arrow, int playerTag, Color playerColor) {
		Init(match, playerTag, playerColor);
		this.arrow = arrow;
	}

	public override void StartThrow() {
		StartThrow(CreateStone(match.stonePrefab));
	}

	public override void StartThrow(CStone stone) {
		this.stone = stone;
		stone.ResetPositionTo(initialStonePosition);
		arrow.SetOrigin(stone.transform.position);
		arrow.PointToIdle();
		arrow.SetColor(playerColor);
		ShowArrow(true);
		match.ui.spinArrow.SetOrigin(stone.transform.position);
		aiming = false;
		inThrow = true;
		match.ui.camBeh.StopFollowingAndReset();
		match.ui.spinSlider.Show();
		match.ui.ShowSweepers(playerTag);
		match.ui.zoomInButton.Show(OnZoom);
	}

	void ShowArrow(bool show) {
		arrow.Hide(!show);
		arrow.HideExtension(!show || arrow.magnitude < arrow.magnitudeForTakeOut);
	}

	void OnZoom(bool zoomedIn) {
		ShowArrow(!zoomedIn);
		if (!zoomedIn)
			match.ui.camBeh.StopFollowingAndReset();
	}

	void Update() {
		if (match.isPaused)
			return;
		bool down = InputControl.mouseButton;
		if (inThrow) {
			Aim(down);
		} else if (sweptStone != null) {
			// Sweep only while the touch is held and this stone is still the match's current
			// thrown stone.
			bool sweep = down && match.currentThrownStone == sweptStone;
			match.ui.SweepersSetSweep(sweep);
			match.SendSweepUpdate(sweep);
			// When the turn moves to another player, this player stops controlling the stone.
			if (match.gameType.activePlayerTag != playerTag)
				sweptStone = null;
		}
		wasDown = down;
	}

	void Aim(bool down) {
		// Aiming starts only on the press edge, and not over the spin slider or while zoomed in.
		if (down && !wasDown)
			aiming = !OverSpinSlider() && !match.ui.zoomInButton.zoomedIn;
		if (aiming && !down) {
			aiming = false;
			// Releasing with an arrow shorter than minMagnitude ends the aim without a throw.
			if (arrow.magnitude >= arrow.minMagnitude) {
				Throw();
				return;
			}
		}
		if (aiming) {
			Ray ray = match.ui.camBeh.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
			float enter;
			// The pointer is projected onto the horizontal plane through the arrow origin.
			if (new Plane(Vector3.up, arrow.origin).Raycast(ray, out enter))
				arrow.PointTo(ray.GetPoint(enter));
			arrow.slider.UpdateSlider(arrow.magnitude);
			ShowArrow(true);
		}
		float spin = match.ui.spinSlider.spin;
		// The spin point is offset sideways from the arrow tip; for example, spin 0.5 with
		// maxSpinDisplacement 1 puts it 0.5 to the right.
		Vector3 spinPoint = spin == 0 ? Vector3.zero : arrow.pointingTo + Vector3.right * spin * maxSpinDisplacement;
		match.ui.spinArrow.Hide(spin == 0);
		if (spin != 0)
			match.ui.spinArrow.PointTo(spinPoint);
		stone.rotArrow.gameObject.SetActive(spin != 0);
		match.SendPointArrows(arrow.pointingTo, spinPoint);
	}

	bool OverSpinSlider() {
		Vector3 p = UICamera.mainCamera.ScreenToWorldPoint(Input.mousePosition);
		Vector3[] c = match.ui.spinSlider.container.worldCorners;
		return p.x >= c[0].x && p.x <= c[2].x && p.y >= c[0].y && p.y <= c[2].y;
	}

	void Throw() {
		float spin = match.ui.spinSlider.spin * maxSpinDisplacement;
		Vector3 position = arrow.worldPosition(minWorldDistance, maxWorldDistance);
		position.x += spin;
		inThrow = false;
		ShowArrow(false);
		match.ui.spinArrow.Hide(true);
		match.ui.spinSlider.Hide();
		match.ui.zoomInButton.Hide();
		match.ui.broomMarker.gameObject.SetActive(false);
		stone.ThrowBallToPosition(position, spin);
		match.ui.camBeh.Follow(stone.transform);
		match.ui.SweepersFollowStone(stone);
		sweptStone = stone;
		stone = null;
	}
}
