/*
 * Fades a sprite in and out forever. Appear fades alpha from 0 to 1 over _switchTime, and
 * AppearTimer holds it for _showTime. Disappear then fades it back to 0, and DisappearTimer holds
 * it for _hideTime. Each coroutine starts the next one as it finishes. With openScale set, Awake
 * first runs an intro: the sprite jumps to _bigPosition scaled by _scale, fades in over
 * _bigShowTime and waits _bigStayTime. It then shrinks and slides back to its Awake transform over
 * _scaleTime before the loop begins with Disappear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpriteFlash : MonoBehaviour {
    [Header("缩放配置")]
    [SerializeField] private bool openScale;
    [SerializeField] private float _scale;
    [SerializeField] private float _scaleTime;
    [SerializeField] private float _bigShowTime;
    [SerializeField] private float _bigStayTime;
    [SerializeField] private Vector3 _bigPosition;

    [Header("闪烁配置")]
    [Space(15)]
    [SerializeField] private float _showTime;
    [SerializeField] private float _hideTime;
    [SerializeField] private float _switchTime;
    
    private SpriteRenderer _sprite;
    private bool isChanging;
    /// <summary>
    /// Captured in Awake before the intro moves the sprite; ScaleSprite treats them as its
    /// destination.
    /// </summary>
    private Vector3 initPosition, initScale;

    void Awake () {
        InitComponent();
        InitTransform();

        if(openScale) {
            StartCoroutine(ShowBigSprite());
        } else {
            StartCoroutine(Appear());
        }
    }

    void Update () {

    }

    void InitComponent () {
        _sprite = gameObject.GetComponent<SpriteRenderer>();
    }

    void InitTransform () {
        initPosition = transform.position;
        initScale = transform.localScale;
    }

    IEnumerator Disappear () {
        // Starts from full opacity, so whatever alpha the intro or last hold left is replaced.
        if (_sprite.color.a != 1) {
            _sprite.color = new Color (_sprite.color.r, _sprite.color.g, _sprite.color.b, 1);
        }
        isChanging = true;
        float time = _switchTime;
        // Alpha change per second, so the fade spans _switchTime; for example, 0.5 gives 2 per
        // second, about 0.033 per frame at 60 fps.
        float deltaAlpha = 1f / _switchTime;
        while (true) {
            time -= Time.deltaTime;
            _sprite.color = new Color (_sprite.color.r, _sprite.color.g, _sprite.color.b, _sprite.color.a - deltaAlpha * Time.deltaTime);
            // Waiting one frame's deltaTime makes the loop step about once per frame.
            yield return new WaitForSeconds (Time.deltaTime);
            if(time <= 0) {
                break;
            }
        }
        // Snaps to exactly 0, since frame-sized steps rarely land on it.
        if (_sprite.color.a != 0) {
            _sprite.color = new Color (_sprite.color.r, _sprite.color.g, _sprite.color.b, 0);
        }
        StartCoroutine(DisappearTimer());
    }

    IEnumerator Appear () {
        // Forces a start from transparent regardless of the sprite's authored alpha.
        if (_sprite.color.a != 0) {
            _sprite.color = new Color (_sprite.color.r, _sprite.color.g, _sprite.color.b, 0);
        }
        isChanging = true;
        float time = _switchTime;
        float deltaAlpha = 1f / _switchTime;
        while (true) {
            time -= Time.deltaTime;
            _sprite.color = new Color (_sprite.color.r, _sprite.color.g, _sprite.color.b, _sprite.color.a + deltaAlpha * Time.deltaTime);
            yield return new WaitForSeconds (Time.deltaTime);
            if(time <= 0) {
                break;
            }
        }
        // Snaps to exactly 1 to absorb overshoot from the last frame step.
        if (_sprite.color.a != 1) {
            _sprite.color = new Color (_sprite.color.r, _sprite.color.g, _sprite.color.b, 1);
        }
        StartCoroutine(AppearTimer());
    }

    IEnumerator AppearTimer () {
        // A countdown that checks only after yielding, so even a zero _showTime holds at least one
        // step.
        float time = _showTime;
        while(true) {
            time -= Time.deltaTime;
            yield return new WaitForSeconds (Time.deltaTime);
            if(time <= 0) {
                break;
            }
        }
        // isChanging is false only during the holds.
        isChanging = false;
        StartCoroutine(Disappear());
    }

    IEnumerator DisappearTimer () {
        float time = _hideTime;
        while(true) {
            time -= Time.deltaTime;
            yield return new WaitForSeconds (Time.deltaTime);
            if(time <= 0) {
                break;
            }
        }
        isChanging = false;
        StartCoroutine(Appear());
    }

    IEnumerator ShowBigSprite () {
        float time = _bigShowTime;
        transform.position = _bigPosition;
        // Multiplies the current scale, so an initial scale of 1 with _scale 3 becomes 3.
        transform.localScale = transform.localScale * _scale;
        _sprite.color = new Color (_sprite.color.r, _sprite.color.g, _sprite.color.b, 0);
        // Fixed half-second pause while the sprite is invisible.
        yield return new WaitForSeconds(0.5f);
        while (time > 0) {
            // Alpha is the elapsed fraction; with _bigShowTime 2 and 1.5 left, alpha is 0.25.
            _sprite.color = new Color (_sprite.color.r, _sprite.color.g, _sprite.color.b, (_bigShowTime - time) / _bigShowTime);
            time -= Time.deltaTime;
            yield return new WaitForSeconds (Time.deltaTime);
        }
        yield return new WaitForSeconds (_bigStayTime);
        StartCoroutine(ScaleSprite());
    }

    IEnumerator ScaleSprite () {
        float time = _scaleTime;
        // Per-second steps that cover the whole offset in _scaleTime; an offset of 4 units over 2
        // seconds moves 2 units per second.
        Vector3 positionStep = (transform.position - initPosition) / time;
        Vector3 scaleStep = (transform.localScale - initScale) / time;
        while (time > 0) {
            transform.position -= positionStep * Time.deltaTime;
            transform.localScale -= scaleStep * Time.deltaTime;
            time -= Time.deltaTime;
            yield return new WaitForSeconds (Time.deltaTime);
        }
        // The loop enters at the fade-out because the sprite is fully shown here.
        StartCoroutine(Disappear());
    }
}
