/*
 * Plays a level result as a chain of star animations, each followed by a timed dust burst and a
 * delayed sound, and can rewind them. Awake caches each star's Animation and, where found, its
 * child emitter, so stars, starsAnimations and starsEmitters share indices. Reset freezes every
 * star on its first frame; ShowStars restores speed and starts one coroutine per star, each
 * starting the next. Awake must run before Reset or ShowStars.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class Stars : MonoBehaviour{

    private const float starDelay = 0.4f;
    private const float starAnimationSpeed = 2.0f;
    private const float starSoundDelay = 0.3f;

    private const float emitDelay = 0.3f;
    private const float emitLength = 0.3f;
    private const string emitterObjectName = "Dust_Impact";
    public GameObject[] stars;
    public AudioClip starSound;

    /// <summary>
    /// Filled in Awake; entry i belongs to stars[i].
    /// </summary>
    private Animation[] starsAnimations;
    /// <summary>
    /// An entry stays null when a star has no child named emitterObjectName, which ShowStar checks
    /// for.
    /// </summary>
    private ParticleEmitter[] starsEmitters;

    /// <summary>
    /// Upper bound on how many stars ShowStar plays in sequence; set by ShowStars.
    /// </summary>
    private int numberOfStars = 3;


    void Awake()
    {
        starsAnimations = new Animation[stars.Length];
        starsEmitters = new ParticleEmitter[stars.Length];

        for (int i = 0; i < stars.Length; i++)
        {
            starsAnimations[i] = stars[i].GetComponent<Animation>();
            // Iterating an Animation yields its AnimationStates, so every clip on the star plays
            // at twice normal speed.
            foreach (AnimationState state in starsAnimations[i])
            {
                state.speed = starAnimationSpeed;
            }
            
            Transform emitterObject = getChildByName(stars[i],emitterObjectName);
            if(emitterObject != null){
                starsEmitters[i] = emitterObject.GetComponent<ParticleEmitter>();
            }
            else{
                Debug.Log("Emitter Object Not Found");
            }
            
        }
    
    }
    /// <summary>
    /// Only the first three stars are mapped to clip names; any star beyond index 2 is left as it
    /// is.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < stars.Length; i++)
        {
            switch (i)
            {
                case 0:
                    ResetAnimation(starsAnimations[i], "StarFlyInFromRight");
                break;
                case 1:
                    ResetAnimation(starsAnimations[i], "StarFlyIn");
                break;
                case 2:
                    ResetAnimation(starsAnimations[i], "StarFlyInFromLeft");
                break;
            }
        }
    }

	/// <summary>
	/// Setting time and speed to 0 before Play holds the clip on its first frame, keeping the star
	/// hidden until ShowStars gives the states speed again.
	/// </summary>
	public void ResetAnimation(Animation anim, string clipName)
	{	
        if (anim != null)
        {
            
            if (anim[clipName] != null)
            {
            anim[clipName].time = 0;
            anim[clipName].speed = 0;
            anim.Play(clipName);
            }
            else
            {
            Debug.Log(gameObject.name + ": Animation Not Found: " + clipName);
            }
        }
	}

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }



    public void ShowStars(int numberOfStars)
    {
        Debug.Log("Show Stars");
        this.numberOfStars = numberOfStars;

        for (int i = 0; i < stars.Length; i++)
        {
            // Speed is set again because ResetAnimation leaves the clip state at speed 0.
            starsAnimations[i] = stars[i].GetComponent<Animation>();
            
            foreach (AnimationState state in starsAnimations[i])
            {
                state.speed = starAnimationSpeed;
            }
        }

        StartCoroutine(ShowStar(0));
    }


    /// <summary>
    /// Each call waits emitDelay + emitLength + starDelay = 1.0 s before starting the next star, so
    /// with numberOfStars 3 the stars begin at 0, 1 and 2 seconds.
    /// </summary>
    IEnumerator ShowStar(int starIndex)
    {
        if (starIndex < starsAnimations.Length && starIndex < numberOfStars)
        { 
            StartCoroutine(PlayStarSound());
            starsAnimations[starIndex].Play();

            yield return new WaitForSeconds(emitDelay);

            if (starsEmitters[starIndex] != null) { starsEmitters[starIndex].emit = true; }

            yield return new WaitForSeconds(emitLength);

            if (starsEmitters[starIndex] != null) { starsEmitters[starIndex].emit = false;}

            yield return new WaitForSeconds(starDelay);

            starIndex++;

            if (starIndex < numberOfStars)
            {
                StartCoroutine(ShowStar(starIndex));
            }

        }
    }

    IEnumerator PlayStarSound()
    {
        // This 0.3 s wait matches emitDelay, so the sound lands with the dust burst.
        yield return new WaitForSeconds(starSoundDelay);

        if (starSound != null)
        {
            audio.PlayOneShot(starSound, AudioListener.volume);        
        }
    }
    

    /// <summary>
    /// Searches the object itself and its descendants, returning the first Transform whose name
    /// matches, or null.
    /// </summary>
    public Transform getChildByName(GameObject gameObject, string name){
        Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform t in transforms)
        {
            if (t.name == name)
            {
                return t;
            }

        }
        return null;
    }
}
