/*
 * Holds the state of one level as a scene singleton: Instance is set in Awake and cleared in
 * OnDestroy. It counts obstacles through AddObstacles and walks the ordered Triggerers through
 * NextTrigger, with PointingArrow aimed at the current one. A countdown drains playTimeBar. The
 * level completes when the obstacle count reaches zero or the last trigger is passed. Running out
 * of time calls Lose, which offers Continue, and each way out loads SplashScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GoogleMobileAds.Api;
using DG.Tweening;

public class LevelController : MonoBehaviour
{
    public static LevelController Instance;

    /// <summary>
    /// levelObstacles is the live remaining count; objectsToDestroy freezes its value at Start for
    /// the counter text.
    /// </summary>
    private int levelObstacles;

    private int objectsToDestroy;
    private int objectsDestroyed;
    public int currentTrigger;

    public ActionTriggerer[] Triggerers;

    public GameObject PointingArrow;

    public int Level;

    public GameObject Dino;

    private float score;

    /// <summary>
    /// Static; Continue and every way out of the level (Finish, NextLevel, Return) restore it to
    /// playTime.
    /// </summary>
    public static float currentPlayTime = 100f;
    private float playTime = 100f;
    private float timebarWidth = 465f;
    public Text scoreText;
    public Text counterText;
    public Image destroyImg;
    public Image completeImg;
    public Image FadeImage;
    public bool playing;
    public Image playTimeBar;

    public GameObject continuePanel;
    
    /// <summary>
    /// Hands the target flag to the next trigger, and past the last one the level completes.
    /// </summary>
    public void NextTrigger()
    {
        Triggerers[currentTrigger].isTarget = false;
        currentTrigger++;
        if (currentTrigger < Triggerers.Length)
        {
            Triggerers[currentTrigger].isTarget = true;
        }
        else
        {
            GameStatus.fromBack = true;
            playing = false;
            FadeImage.DOFade(1, 1f);
            completeImg.gameObject.SetActive(true);
        }
    }

    private void Awake()
    {
        Instance = this;
        playing = true;
    }

    // Use this for initialization
    IEnumerator Start()
    {
        // The 0.1 s wait lets the obstacles' own Start calls register before the total is fixed.
        yield return new WaitForSeconds(0.1f);

        objectsToDestroy = levelObstacles;

        Triggerers[0].isTarget = true;

        counterText.text = objectsDestroyed + "/" + objectsToDestroy;

        FadeImage.DOFade(0, 1f);
        destroyImg.DOFade(0, 3f);

    }

    // Update is called once per frame
    void Update()
    {
        if (currentTrigger < Triggerers.Length)
        {
            PointingArrow.transform.LookAt(Triggerers[currentTrigger].transform.position);
        }

        if (Input.GetKeyDown(KeyCode.Escape)) Finish();
        // O subtracts 84 without counting kills. Since levels 0 to 2 cap the count at 70 or less,
        // this always completes those levels.
        if (Input.GetKeyDown(KeyCode.O)) AddObstacles(-84);

        if (!playing) return;

        currentPlayTime -= Time.deltaTime;
        // Bar width is 465 times the remaining fraction, e.g. 50 of 100 s gives 232.5.
        playTimeBar.rectTransform.sizeDelta = new Vector2(timebarWidth * (currentPlayTime / playTime), playTimeBar.preferredHeight);

        if (currentPlayTime <= 0)
            Lose();
    }

    public void Lose()
    {
        SoundsManager.Instance.StopMotor();
        SoundsManager.Instance.StopMarcha();
        continuePanel.SetActive(true);
        playing = false;
    }

    public void ShowVideo()
    {
        AdsManager.Instance.ShowRewardBasedVideo(AdsManager.rewardType.skip, -1);
    }

    public void Continue()
    {
        continuePanel.SetActive(false);
        currentPlayTime = playTime;
        playing = true;

        SoundsManager.Instance.PlaySound(SoundsManager.sounds.arranque, 0.75f);
        DOVirtual.DelayedCall(2.1f, () => SoundsManager.Instance.PlaySound(SoundsManager.sounds.motor, 1f));
    }

    public void Finish()
    {
        GameStatus.fromBack = true;
        SoundsManager.Instance.StopMotor();
        SoundsManager.Instance.StopMarcha();
        currentPlayTime = playTime;
        SceneManager.LoadScene("SplashScene");
    }

    public void AddScore(float addScore)
    {
        score += addScore;
        scoreText.text = score + "";
    }

    public void NextLevel()
    {
        currentPlayTime = playTime;
        SceneManager.LoadScene("SplashScene");
    }

    public void Return()
    {
        currentPlayTime = playTime;
        SceneManager.LoadScene("SplashScene");
    }

    public void AddObstacles(int obs)
    {
        levelObstacles += obs;

        // Only a change of exactly -1 counts as a destroyed object.
        if (obs == -1)
        {
            objectsDestroyed++;
            counterText.text = objectsDestroyed + "/" + objectsToDestroy;
        }

        // Caps the count per level. For example, level 0 with 80 obstacles registered holds 50, so
        // 50 kills finish it and the counter reads n/50.
        switch (Level)
        {
            case 0:
                levelObstacles = Mathf.Min(levelObstacles, 50);
                break;
            case 1:
                levelObstacles = Mathf.Min(levelObstacles, 60);
                break;
            case 2:
                levelObstacles = Mathf.Min(levelObstacles, 70);
                break;
        }


        // Zero or fewer remaining ends play and shows the completion screen.
        if (levelObstacles <= 0)
        {
            SoundsManager.Instance.StopMotor();
            SoundsManager.Instance.StopMarcha();
            GameStatus.fromBack = true;
            playing = false;
            FadeImage.DOFade(1, 1f);
            completeImg.gameObject.SetActive(true);
        }
    }

    void OnDestroy()
    {
        Instance = null;
    }
}
