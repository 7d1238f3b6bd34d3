/*
 * Controls the player character: horizontal movement with acceleration and faster braking, jumping
 * from the ground, four overlap boxes for floor, wall and ceiling contact, and an air meter. Water
 * triggers slow the player and drain air. When air runs out, hasDrowned is set, and GameManager,
 * GeneratorController and WaterController all stop their updates on that flag. During a jump the
 * box on generatorCollider is enabled, so generators hit by it break and call
 * GeneratorDesctruction to bounce the player.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public float topSpeed;
    public float acceleration;
    private float speed;
    public float jumpForce;

    public string move;
	public string jump;

    Rigidbody2D theRB;

    public Transform groundCheckPoint;
    public Vector2 groundCheckArea;
    public Transform LeftPoint;
    public Vector2 LeftArea;
    public Transform RightPoint;
    public Vector2 RightArea;
    public Transform TopPoint;
    public Vector2 TopArea;

    public LayerMask whatWhenJumped;
    public LayerMask whatWhenGrounded;

    public Transform waterSensor;
    public Transform generatorCollider;

    public bool isGrounded;
    public bool touchingLeft;
    public bool touchingRight;
    public bool touchingTop;

    public float air;
    public bool hasDrowned;

    Animator anim;

    private SpriteRenderer sprite;

    public AudioSource JumpSound;
    public AudioSource splashSound;
    public AudioSource drownSound;


    // Start is called before the first frame update
    void Start() {
        theRB = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        sprite = GetComponent<SpriteRenderer>();
        generatorCollider.GetComponent<BoxCollider2D>().enabled = false;
        air = 100;
    }

    // Update is called once per frame
    void Update() {
        // The Jumped animator flag picks the layer mask: whatWhenJumped while airborne from a
        // jump, whatWhenGrounded otherwise.
        if (anim.GetBool("Jumped") && !hasDrowned)
            JumpedCollision();
        else if (!anim.GetBool("Jumped") && !hasDrowned)
            NormalCollision();

        // Allow player to affect horizontal speed (cap out a speed)
        if (Input.GetAxis(move) < 0 && !touchingLeft && !hasDrowned) {
            sprite.flipX = true;
            // Speed changes by a fixed amount per frame, not scaled by deltaTime; with
            // acceleration 0.065 and topSpeed 3, reaching full speed takes about 47 frames.
            speed -= acceleration;
            if (speed < -topSpeed)
                speed = -topSpeed;
        }
        if (Input.GetAxis(move) >= 0 && speed < 0 && !hasDrowned) {
            // When input stops pushing left, braking at three times the acceleration stops the
            // player in about a third as many frames, clamped at 0 so it never reverses.
            speed += acceleration*3;
            if (speed >= 0)
                speed = 0;
        }
        if (Input.GetAxis(move) > 0 && !touchingRight && !hasDrowned) {
            sprite.flipX = false;
            speed += acceleration;
            if (speed > topSpeed)
                speed = topSpeed;
        }
        if (Input.GetAxis(move) <= 0 && speed > 0 && !hasDrowned) {
            speed -= acceleration*3;
            if (speed <= 0)
                speed = 0;
        }


        // Horizontal velocity is applied before the wall check zeroes speed, so the stop takes
        // effect next frame; touching the ceiling while rising then cancels upward velocity.
        if (hasDrowned)
            theRB.velocity = new Vector2(0, theRB.velocity.y);
        else
            theRB.velocity = new Vector2(speed, theRB.velocity.y);

        // change speed if touching anything
        if (speed < 0 && touchingLeft)
            speed = 0;
        else if (speed > 0 && touchingRight)
            speed = 0;

        // if touching top box
        if (touchingTop && theRB.velocity.y >= 0 && !hasDrowned)
            theRB.velocity = new Vector2(speed, 0);
        
        // Enable the player to jump while touching the ground
        if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.JoystickButton0)) {
            if (isGrounded && !hasDrowned) {
                theRB.velocity = new Vector2(theRB.velocity.x, jumpForce);
                JumpSound.Play();
                anim.SetBool("Jumped", true);
                generatorCollider.GetComponent<BoxCollider2D>().enabled = true;
            }
        }

        // Checks if player landed after jump to change animation
        if (isGrounded && theRB.velocity.y <= 0.15f && !hasDrowned) {
            // Landing needs vertical velocity at most 0.15, so a jump velocity above that, set on
            // the same frame, isn't cancelled at once; landing also ends the jump state and
            // disables the generator box.
            theRB.velocity = new Vector2(speed, 0);
            anim.SetBool("Jumped", false);
            generatorCollider.GetComponent<BoxCollider2D>().enabled = false;
        }

        // tick up the air meter in the water
        if (!hasDrowned) {
            // Air refills by 0.012 per frame everywhere, including in water, where OnTriggerStay2D
            // drains 0.14 per physics step, giving a net loss.
            air += 0.012f;
            if (air > 100)
                air = 100;
        }

        // time to drown!
        if (air <= 1 && !hasDrowned) {
            // Runs once: air is forced to 0, the player's own BoxCollider2D is removed, and low
            // gravity with a small upward velocity lets the body float.
            air = 0;
            theRB.velocity = new Vector2(0, 0.100f);
            hasDrowned = true;
            drownSound.Play();
            Destroy(GetComponent<BoxCollider2D>());
            theRB.gravityScale = 0.275f;
            anim.SetBool("Drowned", hasDrowned);
        }

        anim.SetFloat("Speed", Mathf.Abs(theRB.velocity.x));
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if (other.gameObject.tag.Equals("Water") && !hasDrowned) {
            splashSound.Play();
        }
    }

    public void OnTriggerStay2D(Collider2D other) {
        if (other.gameObject.tag.Equals("Water") && !hasDrowned) {
            // These fixed values, and the 1, 3 and 0.065 restored on exit, replace whatever
            // topSpeed and acceleration were set to in the Inspector after the first water
            // contact.
            theRB.gravityScale = 0.7f;
            topSpeed = 2.4f;
            acceleration = 0.05f;
            air -= 0.14f;
        }
    }

    public void OnTriggerExit2D(Collider2D other) {
        if (other.gameObject.tag.Equals("Water") && !hasDrowned) {
            theRB.gravityScale = 1f;
            topSpeed = 3f;
            acceleration = 0.065f;
			splashSound.Play();
        }
    }

    public void GeneratorDesctruction() {
        // Keeps horizontal velocity and sets vertical velocity to 75% of jumpForce.
        theRB.velocity = new Vector2(theRB.velocity.x, jumpForce * 0.75f);
    }

    public void NormalCollision() {
        // NormalCollision and JumpedCollision test the same four boxes; they differ only in the
        // layer mask.
        isGrounded = Physics2D.OverlapBox(groundCheckPoint.position, groundCheckArea, 0f, whatWhenGrounded);
        touchingLeft = Physics2D.OverlapBox(LeftPoint.position, LeftArea, 0f, whatWhenGrounded);
        touchingRight = Physics2D.OverlapBox(RightPoint.position, RightArea, 0f, whatWhenGrounded);
        touchingTop = Physics2D.OverlapBox(TopPoint.position, TopArea, 0f, whatWhenGrounded);
    }

    public void JumpedCollision() {
        isGrounded = Physics2D.OverlapBox(groundCheckPoint.position, groundCheckArea, 0f, whatWhenJumped);
        touchingLeft = Physics2D.OverlapBox(LeftPoint.position, LeftArea, 0f, whatWhenJumped);
        touchingRight = Physics2D.OverlapBox(RightPoint.position, RightArea, 0f, whatWhenJumped);
        touchingTop = Physics2D.OverlapBox(TopPoint.position, TopArea, 0f, whatWhenJumped);
    }

    private void OnDrawGizmos() {
        // Draws the four contact boxes in the editor as half-transparent green so their sizes can
        // be tuned.
        Gizmos.color = new Color(0, 1, 0, 0.5f);
        Gizmos.DrawCube(groundCheckPoint.position, groundCheckArea);
        Gizmos.DrawCube(LeftPoint.position, LeftArea);
        Gizmos.DrawCube(RightPoint.position, RightArea);
        Gizmos.DrawCube(TopPoint.position, TopArea);
    }
}
