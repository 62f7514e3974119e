/*
 * Keeps a seek slider and an optional buffer bar in step with PlayingPlayer, which GroupCtrl
 * assigns when a card is opened. Update writes the playback fraction every frame. The slider
 * callbacks turn drags into seeks, pausing during a drag and resuming on release if the video had
 * been playing. The touch path allows one seek per press: OnVideoSliderFirstClick arms it,
 * OnTriggerStay2D seeks, and OnVideoSliderUp resets it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using RenderHeads.Media.AVProVideo;

public class MoiveBar_Ctrl : MonoBehaviour
{
    public GameObject me;
    public Slider _videoSeekSlider;
    /// <summary>
    /// Last value Update wrote to the slider; OnVideoSeekSlider skips the seek when the slider
    /// still holds it, so Update's own writes never turn into seeks.
    /// </summary>
    private float _setVideoSeekSliderValue;
    private bool _wasPlayingOnScrub;
    public RectTransform _bufferedSliderRect;
    public MediaPlayer PlayingPlayer;
    private Image _bufferedSliderImage;
    bool hasSeeked = false;
    bool isPressed=false;
    float D_x=0;

    void Start()
    {
        if (_bufferedSliderRect != null)
        {
            _bufferedSliderImage = _bufferedSliderRect.GetComponent<Image>();
        }
    }

    public void OnVideoSeekSlider()
    {
        if (PlayingPlayer && _videoSeekSlider && _videoSeekSlider.value != _setVideoSeekSliderValue)
        {
            // The slider value is a 0 to 1 fraction of the duration in milliseconds: 0.25 of
            // 120000 seeks to 30000.
            PlayingPlayer.Control.Seek(_videoSeekSlider.value * PlayingPlayer.Info.GetDurationMs());
        }
    }

    public void OnVideoSliderDown()
    {
        if (PlayingPlayer)
        {
            _wasPlayingOnScrub = PlayingPlayer.Control.IsPlaying();
            if (_wasPlayingOnScrub)
            {
                PlayingPlayer.Control.Pause();
            }
            OnVideoSeekSlider();
        }
    }

    public void OnVideoSliderUp()
    {
        hasSeeked = false;
        isPressed = false;
        if (PlayingPlayer && _wasPlayingOnScrub)
        {
            PlayingPlayer.Control.Play();
            _wasPlayingOnScrub = false;
        }
    }
    public void OnVideoSliderFirstClick()
    {
        isPressed = true;
    }

    void Update()
    {
        if (PlayingPlayer)
        {
            if (PlayingPlayer.Info != null)
            {
                // Waiting for a positive duration avoids dividing by zero before the media info is
                // known.
                if (PlayingPlayer.Info.GetDurationMs() > 0.0F)
                {
                    float time = PlayingPlayer.Control.GetCurrentTimeMs();
                    float duration = PlayingPlayer.Info.GetDurationMs();
                    float t = Mathf.Clamp(time / duration, 0.0f, 1.0f);
                    _setVideoSeekSliderValue = t;
                    _videoSeekSlider.value = t;
                    if (_bufferedSliderRect != null)
                    {
                        if (PlayingPlayer.Control.IsBuffering())
                        {
                            float bufferStart = 0f;
                            float bufferEnd = PlayingPlayer.Control.GetBufferingProgress();
                            // When no progress figure is available, the first buffered time range
                            // is used instead, turned into fractions of the duration.
                            if (bufferEnd <= 0f)
                            {
                                if (PlayingPlayer.Control.GetBufferedTimeRangeCount() > 0)
                                {
                                    PlayingPlayer.Control.GetBufferedTimeRange(0, ref bufferStart, ref bufferEnd);
                                    bufferStart = bufferStart / PlayingPlayer.Info.GetDurationMs();
                                    bufferEnd = bufferEnd / PlayingPlayer.Info.GetDurationMs();
                                }
                            }
                            Vector2 anchoredMin = Vector2.zero;
                            Vector2 anchoredMax = Vector2.one;
                            // A filled image shows the playback fraction; any other image is
                            // stretched across the buffered range through its anchors.
                            if (_bufferedSliderImage != null && _bufferedSliderImage.type == Image.Type.Filled)
                            {
                                _bufferedSliderImage.fillAmount = t;
                            }
                            else
                            {
                                anchoredMin[0] = bufferStart;
                                anchoredMax[0] = bufferEnd;
                            }
                            _bufferedSliderRect.anchorMin = anchoredMin;
                            _bufferedSliderRect.anchorMax = anchoredMax;
                        }
                    }
                }
            }
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "TouchPoint" && !hasSeeked && isPressed)
        {
            // The horizontal offset from the touch point, less 5, is doubled and divided by 676. A
            // negative value maps to |t| / 2 + 0.5 and a positive one to |t - 1| / 2: an offset of
            // -338 gives 0.75, 0 gives 0.5 and 338 gives 0.25.
            D_x = (me.transform.position.x-collision.gameObject.transform.position.x -5)  * 2;
            float t = D_x / 676 ;
            if (D_x < 0)
            {
                t = Mathf.Abs(t / 2);
                t = t + 0.5f;
                PlayingPlayer.Control.Seek(t * PlayingPlayer.Info.GetDurationMs());
            }
            else {
                t = t - 1; 
                t = Mathf.Abs(t / 2);
                PlayingPlayer.Control.Seek(t * PlayingPlayer.Info.GetDurationMs());
            }

            // Blocks further seeks until OnVideoSliderUp clears it.
            hasSeeked = true;
        }
    }
}
