/*
 * Plays a full-screen water transition on a RawImage by tweening one shader value between 0 and 1.
 * Start gives the image its own copy of the material, so the other methods need Start to have run
 * first. SlideIn picks the normal or challenge color pair, activates the object, starts the
 * time-feeding coroutine and sound, then tweens to 1. SlideOut tweens back to 0, and Hide then
 * stops the sound and every coroutine and deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using System;

public class WaterEffect : MonoBehaviour {

	[SerializeField]
	private RawImage rawImage;

    private Material waterMaterial;
    [SerializeField]
    private float slideInTime = 0.4f;
    [SerializeField]
    private float slideOutTime = 0f;

    [SerializeField]
    private AudioSource waterSound;

    [Header("Normal Colors")]
    [SerializeField]
    private Color normal0;
    [SerializeField]
    private Color normal1;

    [Header("Challenge Colors")]
    [SerializeField]
    private Color challenge0;
    [SerializeField]
    private Color challenge1;

	// Use this for initialization
	void Start () {
		// The copy lets the shader changes below affect only this image, not the shared material
		// asset.
		this.waterMaterial = Instantiate( this.rawImage.material );
		this.rawImage.material = this.waterMaterial;
        waterSound.Stop();
	}

    private float sliderValue;
    private float Slider
    {
        get{ return sliderValue; }
        // Stores the raw tween value but sends the shader a value clamped to 0..1; for example,
        // 1.2 is kept here while 1 reaches "_Screen".
        set{ sliderValue = value; this.waterMaterial.SetFloat( "_Screen", Mathf.Clamp( this.sliderValue, 0, 1 ) ); }
    }

    public void SlideIn( Action callback, bool isChallenge )
    {
        Slider = 0f;
        if( isChallenge )
        {
            this.waterMaterial.SetColor("_Color", challenge0 );
            this.waterMaterial.SetColor("_Color2", challenge1 );
        }
        else
        {
            this.waterMaterial.SetColor("_Color", normal0 );
            this.waterMaterial.SetColor("_Color2", normal1 );
        }
        this.Show();
        waterSound.Play();
        // The callback runs only once the tween reaches 1, and a null callback is skipped.
        DOTween.To( () => Slider, v => Slider = v, 1f, this.slideInTime ).OnComplete( () => { if( callback != null ){ callback(); } } );
    }

    public void SlideOut()
    {
        // Hide runs only when the tween completes, so the object stays active until then.
        DOTween.To( () => Slider, v => Slider = v, 0f, this.slideOutTime ).OnComplete( () => Hide() );
    }

    /// <summary>
    /// Sends unscaled time every frame, so the shader keeps animating when timeScale is zero; the
    /// loop ends only when Hide calls StopAllCoroutines.
    /// </summary>
    public IEnumerator UpdateMatTime()
    {
        while(true)
        {
            this.waterMaterial.SetFloat( "_ScriptTime", Time.unscaledTime );
            yield return true;
        }
    }

    public void ChangeColorToNormal()
    {
        this.waterMaterial.DOColor( normal0, "_Color", 0.2f );
        this.waterMaterial.DOColor( normal1, "_Color2", 0.2f );
    }

    public void Hide()
    {
        waterSound.Stop();
        StopAllCoroutines();
        gameObject.SetActive( false );
    }

    public void Show()
    {
        gameObject.SetActive( true );
        StartCoroutine( UpdateMatTime() );
    }
}
