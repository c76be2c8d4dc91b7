/*
 * Listens to the collision event of the nearest PhysicsObject on this object or a parent, and
 * reacts to one qualifying collision only. Start stops any particle systems so they run only after
 * the break, and OnDestroy removes the handler.
 */
using UnityEngine;
using SVGImporter;

/// <summary>
/// Breaks once on the first collision of Normal strength or higher: swaps the graphic, fires the
/// animator trigger, plays sound and particles.
/// </summary>
public class Fragile : MonoBehaviour
{
    public AudioClip SoundEffect;
    public SVGAsset Broken;
    public string AnimatorTrigger;
    public ParticleSystem[] Particles;

    /// <summary>
    /// Reflects hit, which is set once and never cleared in this class.
    /// </summary>
    public bool IsBroken { get { return hit; } }

    private SVGRenderer svgRenderer;
    private bool hit;
    private PhysicsObject physicsObject;
    private AudioSource audioSource;
    private Animator animator;


    private void Start()
    {
        svgRenderer = GetComponent<SVGRenderer>();
        audioSource = GetComponent<AudioSource>();
        animator = GetComponent<Animator>();

        hit = false;
        physicsObject = GetComponentInParent<PhysicsObject>();
        physicsObject.OnCollision += PhysicsObject_OnCollision;

        if (Particles != null)
            foreach (var particles in Particles)
                particles.Stop();
    }

    private void OnDestroy()
    {
        physicsObject.OnCollision -= PhysicsObject_OnCollision;
    }

    private void PhysicsObject_OnCollision(Collision2D collision, PhysicsObject.CollisionStrength strength)
    {
        if (hit)
            return;
        // A collision below Normal strength returns before hit is set, so weak knocks do not use
        // up the single break.
        if (strength < PhysicsObject.CollisionStrength.Normal)
            return;

        hit = true;

        if (Broken != null)
            svgRenderer.vectorGraphics = Broken;

        // The animator is touched only when a trigger name is set, so an object without animation
        // can leave AnimatorTrigger empty.
        if (!string.IsNullOrEmpty(AnimatorTrigger))
            animator.SetTrigger(AnimatorTrigger);

        if (audioSource != null)
            audioSource.PlayOneShot(SoundEffect);

        if (Particles != null)
            foreach (var particles in Particles)
                particles.Play();
    }
    
}
