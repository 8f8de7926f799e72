/*
 * Drives a sweeper figure that trails a thrown CStone down the sheet, with a run animation and a
 * looped sweeping sound. FollowStone attaches it to a stone and fades it in. FixedUpdate then
 * eases it toward the stone plus offsetFromBall on each physics step until the stone leaves play,
 * is hit or passes maxDistance. After that it drifts briefly and fades toward minFade. Show and
 * Hide set visibility and shirt texture, and ResetToInitialPosition returns it to the spot
 * recorded in Awake. The figure starts hidden, because the first Init call deactivates it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CurlingCharacter : MonoBehaviour {
    public float speed = 10f;
    public float minDistance = 0.1f;
    public float slowDownDistance = 0.1f;
    public float maxDistance = 13f;
    public Vector3 offsetFromBall;
    public GaussParams offsetFromEndRange;
    protected CStone followedStone;
    /// <summary>
    /// Drawn anew from offsetFromEndRange each time FollowStone is called.
    /// </summary>
    protected float offsetFromEnd;
    public Vector3 initialPosition;
    protected Animator myAnimator;
    public List<Renderer> renderers = new List<Renderer>();
    public float minFade;
	// sweeping teams' colors and sound
	public Texture redTexture;
	public Texture greenTexture;
	public Renderer shirtRenderer;
	public AudioClip sweepSound;
	public AudioSource audioSource_;
	/// <summary>
	/// Set while this class has started a looped clip, so SetSweeping does not start the sweep
	/// sound again on repeated calls.
	/// </summary>
	protected bool playingLooped = false;
    public AudioSource cachedAudioSource {
        get {
            if(audioSource_ == null) {
                audioSource_ = GetComponent<AudioSource>();
            }
            return audioSource_;
        }
    }
	// play audio
	public void PlaySoundLooped(AudioClip sound, float volume=1f) {
		if(sound == null || cachedAudioSource == null)
			return;
        
        playingLooped = true;
		cachedAudioSource.loop = true;
		cachedAudioSource.clip = sound;
		cachedAudioSource.volume = volume;
		cachedAudioSource.Play();
	}
    public void	StopSound() {
		if(cachedAudioSource == null)
			return;
        
        playingLooped = false;
		cachedAudioSource.Stop();
	}
    protected Transform cachedTransform_;
    public Transform cachedTransform {
        get {
            if(cachedTransform_ == null) {
                cachedTransform_ = transform;
            }
            return cachedTransform_;
        }
    }

    /// <summary>
    /// Changes only the alpha channel of each renderer's material color and leaves RGB as the
    /// material has it.
    /// </summary>
    public void SetAlpha(float alpha) {
        foreach(Renderer renderer in renderers) {
            Material material = renderer.material;
            Color color = material.color;
            color.a = alpha;
            material.color = color;
        }
    }

    bool initialized = false;
    /// <summary>
    /// Runs once, from whichever of Awake or Show comes first, and hides the object so it stays
    /// invisible until Show activates it.
    /// </summary>
    private void Init() {
        if(initialized) {
            return;
        }
        Hide();
        initialized = true;
    }

	// sweeping team setup
	public void Show(int playerTag)
	{
        Init();
		gameObject.SetActive(true);
		// Tag 0 gets the green shirt; any other tag gets red.
		shirtRenderer.material.mainTexture = (playerTag == 0) ? greenTexture : redTexture;
		StopSound();
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public void Awake() {
        Init();
        myAnimator = GetComponent<Animator>();
        initialPosition = cachedTransform.position;
    }

    public bool stoppedFollowing = false;
    Vector3 stopedFollowingPosition = new Vector3();
    /// <summary>
    /// The fade-in coroutine can only start while the object is active, so Show is expected to run
    /// before this.
    /// </summary>
    public void FollowStone(CStone stone) {
        followedStone = stone;
        offsetFromEnd = offsetFromEndRange.Random();
        stoppedFollowing = false;
        Fade(0f, 1f, 0.5f, false);
		StopSound();
    }

    public void ResetToInitialPosition() {
        // Uses the backing field directly, which Awake fills by reading cachedTransform.
        cachedTransform_.position = initialPosition;
        followedStone = null;
        myAnimator.SetFloat("speed", 0);
        SetSweeping(false);
        SetAlpha(0f);
        StopAllCoroutines();
    }

    public void SetSweeping(bool sweeping) {
		// play/stop the sweeping sound
		if(sweeping && gameObject.activeSelf && followedStone != null && !followedStone.isStill) {
			if(cachedAudioSource != null && !cachedAudioSource.isPlaying && !playingLooped)
				PlaySoundLooped(sweepSound, 0.25f);
		}
		else {
			StopSound();
		}
		
		myAnimator.SetBool("broom", sweeping);
    }

    private void Fade(float from, float to, float duration, bool hide = false) {
        StopAllCoroutines();
        StartCoroutine(DoFade(from, to, duration, hide));
    }

    /// <summary>
    /// Mathf.Lerp clamps its factor, so the last frame lands exactly on the target alpha even when
    /// time overshoots duration; with duration 0 the loop never runs and alpha is left as it was.
    /// </summary>
    private IEnumerator DoFade(float from, float to, float duration, bool hide) {
        float time = 0f;
        while(time < duration) {
            time += Time.deltaTime;
            SetAlpha(Mathf.Lerp(from, to, time / duration));
            yield return null;
        }
        // Deactivation happens only when fading all the way to zero, so a nonzero minFade leaves
        // the faded figure active.
        if(to == 0 && hide) {
            gameObject.SetActive(false);
        }
    }

    void FixedUpdate() {
        if(followedStone == null) {
            myAnimator.SetFloat("speed", 0);
            return;
        }

        Vector3 target = followedStone.position + offsetFromBall;


        float maxOffset = maxDistance;

        // Each trigger records where the figure stood and starts a one-second fade-out;
        // stoppedFollowing then stays true until FollowStone clears it.
        if(!stoppedFollowing) {
            if(!followedStone.isInGame || followedStone.isHit) {
                stoppedFollowing = true;
                stopedFollowingPosition = cachedTransform.position;
                Fade(1f, minFade, 1f, true);
            }
            // playSide flips the sign so the limit works for both directions of play, e.g.
            // playSide -1 and target.z -14 give 14, which exceeds maxDistance 13.
            if(CCourt.playSide * target.z > maxOffset) {
                stoppedFollowing = true;
                stopedFollowingPosition = cachedTransform.position;
                Fade(1f, minFade, 1f, true);
            }
        }
        if(stoppedFollowing) {

            // Eases toward a point a quarter unit past where following stopped, in the playSide
            // direction; with a 0.02 s step the factor is 0.01, closing 1% of the gap per step.
            cachedTransform.position = Vector3.Lerp(cachedTransform.position, stopedFollowingPosition + Vector3.forward * CCourt.playSide * 0.25f, Time.deltaTime * 0.5f);
            myAnimator.SetFloat("speed", 0f);
			StopSound();
            return;
        }

        // The figure only ever moves toward lower z: a target beyond its start point, or ahead of
        // it in +z, leaves it standing for this step.
        if(target.z > initialPosition.z) {
            return;
        }
        if(target.z > cachedTransform.position.z) {
            return;
        }
        float speed = this.speed;
        if(CCourt.playSide * target.z > maxOffset) {
            speed = Mathf.Lerp(this.speed, 0, (CCourt.playSide * target.z - maxOffset) / Mathf.Abs(offsetFromEnd));
        }
        target.y = 0;
        // Only the z gap is compared; Lerp by deltaTime times speed is an exponential approach,
        // e.g. speed 10 with a 0.02 s step closes 20% of the remaining gap.
        if(Mathf.Abs(target.z - cachedTransform.position.z) > minDistance) {
            myAnimator.SetFloat("speed", speed);
            cachedTransform.position = Vector3.Lerp(cachedTransform.position, target, Time.deltaTime * speed);
        }
        else {
            myAnimator.SetFloat("speed", 0);
			StopSound();
        }
    }
}
