/*
 * Opens or closes a panel when its button is clicked, and pops it in in two stages. Open sets the
 * start, overshoot and final scales in shared fields and starts LerpUp. LerpUp grows the panel
 * from half size to just past its target and then starts LerpDown. LerpDown settles it at the
 * final size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class OpenPanel : MonoBehaviour
{
    public GameObject Open_Panel;
    public GameObject BlurScreen;
    
    private Vector3 newposition;
    private Vector3 InitialScale;
    private Vector3 MiddleScale;
    private Vector3 FinalScale;
    public AnimationCurve animationCurve;
    public float ScalingFactor = 1.0f;
    private float TimeScale = 6.5f;

    // Start is called before the first frame update
    void Start(){
        gameObject.AddComponent<AudioSource>();
        Button btn = GetComponent<Button>();
        btn.onClick.AddListener(clickListener);
    }

    private void clickListener(){
        Open();
    }

    void Open(){
		PlayerPrefs.SetInt("challange", 0);
		if (!Open_Panel.activeInHierarchy) {
            InitialScale = new Vector3(0.5f, 0.5f, 1f);
            Open_Panel.transform.localScale = InitialScale;
            // Final works out to ScalingFactor and Middle to ScalingFactor + 0.05. With the
            // default of 1, the panel goes 0.5 → 1.05 → 1.0.
            FinalScale = new Vector3(InitialScale.x + ScalingFactor -.5f, InitialScale.y + ScalingFactor -.5f, 1);
            MiddleScale = new Vector3(InitialScale.x + ScalingFactor -.45f, InitialScale.y + ScalingFactor -.45f, 1);
            BlurScreen.SetActive(true);
            Open_Panel.SetActive(true);
            // The coroutine is started by name, so the method must keep the name LerpUp.
            StartCoroutine("LerpUp");
        }
        else{
            Open_Panel.SetActive(false);
        }
    }

    IEnumerator LerpUp(){
        float progress = 0f;
        while(progress <= 1f){
            Open_Panel.transform.localScale = Vector3.Lerp(InitialScale, MiddleScale, progress);
            // At a TimeScale of 6.5, progress passes 1 after about 0.15 s. LerpDown runs three
            // times faster and takes about 0.05 s.
            progress += Time.deltaTime * TimeScale;
            yield return null;
        }
        StartCoroutine("LerpDown");
        // Snaps to the exact overshoot, because the last loop step can stop short of progress 1.
        Open_Panel.transform.localScale = MiddleScale;
    }

    IEnumerator LerpDown(){
        float progress = 0f;
        while(progress <= 1f){
            Open_Panel.transform.localScale = Vector3.Lerp(MiddleScale, FinalScale, progress);
            progress += Time.deltaTime * TimeScale * 3f;
            yield return null;
        }
        // Same snap for the final size.
        Open_Panel.transform.localScale = FinalScale;
    }
    
}
