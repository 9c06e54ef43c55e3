/*
 * Animates a character's XP bar at the end of a round. A row of dot images is coloured up to the
 * current fraction of the level's XP requirement, a playhead slides between the first and last
 * dot, and tick sounds play as the fraction changes. panelWillMoveIn reads the character and its
 * requirement. panelDidMoveIn paints the starting state and, after 0.7 s, startMachine tweens from
 * the stored XP to that XP plus this round's XP, capped at the requirement. The bar flashes when
 * the level will be reached or the requirement is not positive, and panelDidMoveOut clears the
 * round's XP.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 1591

public class LevelProgressBanner : MonoBehaviour
{
    public Color completedColor = Color.white;
    public Transform playhead;
    public Color incompleteColor = Color.black;
    public Text currentPointsLabel;
    public Transform dotsHolder;
    List <Image> dots = new List<Image>();

    public int totalXP;
    public int currentXP;
    public AnimationCurve boxMoveTimeCurve;

    public float dotFlashTime;

    int playerCurrentXP;
    /// <summary>
    /// Set on the first move-in only. After that, currentXP keeps the value reached by the last
    /// animation instead of being reread from the character.
    /// </summary>
    bool didStart;

    Transform leftDot;
    Transform rightDot;

    CharacterMeta currentCharacter;
    string characterID;
    bool willLevelUp;

    public void panelWillMoveIn()
    {
        characterID = GameController.instance.currentCharacterKey;
        currentCharacter = SpecialCharacterController.instance.getCharacterInfo(characterID);

        if (currentCharacter != null)
        {
            totalXP = SingletonMono<VerticalProgressionController>.instance.xpRequirement(currentCharacter.level);

            if (!didStart)
            {
                gatherDots();
                currentXP = currentCharacter.xp;
                didStart = true;
            }

            // For example, currentXP 80 plus 30 this round against a requirement of 100 gives a
            // level-up.
            if (currentXP + currentCharacter.xpThisRoundLevel >= totalXP)
            {
                willLevelUp = true;
            }
            else
            {
                willLevelUp = false;
            }
        }
    }

    public void panelDidMoveIn()
    {
        // With a requirement of zero or less, the label is hidden and the bar is painted full. Any
        // value of 1 or more fills every dot, and Vector3.Lerp clamps the playhead to the last
        // dot.
        if (totalXP > 0)
        {
            currentPointsLabel.gameObject.SetActive(true);
            paintDots((float)currentXP / (float)totalXP);
            AnimationHelper.playAfterDelay(GameController.instance, 0.7f, () =>
            {
                startMachine();
            });
        }
        else
        {
            currentPointsLabel.gameObject.SetActive(false);
            paintDots(100);
            StartCoroutine(FlashDotBar());
        }
    }

    public void panelDidMoveOut()
    {
        if (currentCharacter != null)
        {
            currentCharacter.clearRoundXP();
        }
        else
        {
            MDebug.LogWarning("[VerticalProgressionController] Tried to reset the round XP on the current pilot but it was null");
        }
    }

    /// <summary>
    /// The first and last children set the playhead's ends even if they have no Image; only
    /// children with an Image become dots.
    /// </summary>
    public void gatherDots()
    {
        dots.Clear();

        for(int i = 0; i < dotsHolder.childCount; i++)
        {
            if(i == 0)
            {
                leftDot = dotsHolder.GetChild(i);
            }
            if(i == dotsHolder.childCount - 1)
            {
                rightDot = dotsHolder.GetChild(i);
            }


            Image thisDot = dotsHolder.GetChild(i).gameObject.GetComponent<Image>();
            if (thisDot != null)
            {
                dots.Add(thisDot);
            }
        }
    }

    public int lastTick;
    public void paintDots(float lerpValue)
    {
        if (dots.Count == 0)
        {
            gatherDots();
        }

        // Dot i fills once i ≤ count × fraction − 0.5, that is, once the fraction passes its
        // centre. For example, 10 dots at 0.34 give 2.9, which fills dots 0 to 2.
        float dotsToFill = dots.Count * lerpValue - 0.5f;
        
        for (int i = 0; i < dots.Count; i++)
        {
            if (i > dotsToFill)
            {
                dots[i].color = incompleteColor;
            }
            else
            {
                dots[i].color = completedColor;
            }
        }

        movePlayhead(lerpValue);
        playTick(lerpValue);
        int neededToUnlockPoints = totalXP - currentXP;

        if (neededToUnlockPoints < 0)
        {
            neededToUnlockPoints = 0;
        }

        currentPointsLabel.text = currentXP.ToString() + "/" + totalXP.ToString();
    }

    public void playTick(float lerpValue)
    {
        // Fraction in thousandths; sounds play only when this changes from lastTick, which
        // startMachine resets to 0.
        int mysteryBoxSoundMetronomeRatio = (int)(lerpValue * 1000);

        if (mysteryBoxSoundMetronomeRatio != lastTick)
        {
            SoundController.instance.playMysteryBoxTock(lerpValue);
            SoundController.instance.playMysteryBoxSecondTock(lerpValue);
            lastTick = mysteryBoxSoundMetronomeRatio;
        }
    }

    public void movePlayhead(float lerpValue)
    {
        if (dots.Count == 0)
        {
            gatherDots();
        }

        // Vector3.Lerp clamps the fraction to 0..1, and only x is changed, so the playhead keeps
        // its height.
        Vector3 newPos = Vector3.Lerp(leftDot.position, rightDot.position, lerpValue);
        Vector3 pos = playhead.position;
        pos.x = newPos.x;

        playhead.position = pos;
    }

    public void startMachine()
    {
        if(currentCharacter != null)
        {
            int startPoints = currentXP;
            int endPoints = currentXP + currentCharacter.xpThisRoundLevel;

            int difference = 0;
            lastTick = 0;
            // XP beyond the requirement is cut, so the bar stops at full.
            if (endPoints > totalXP)
            {
                difference = endPoints - totalXP;
                endPoints = totalXP;
            }

            float startPercent = (float)currentXP / (float)totalXP;
            float endPercent = (float)endPoints / (float)totalXP;

            int inc = currentXP;
            float dur = 1.5f;

            float totalPoints = (float)inc;
            // Duration comes from the curve at the starting XP divided by 100 and clamped to 0..1;
            // for example, 40 XP evaluates the curve at 0.4.
            totalPoints = Mathf.Clamp01(totalPoints / 100);
            dur = boxMoveTimeCurve.Evaluate(totalPoints);

            AnimationHelper.lerpMe(this, dur, (lerpValue) =>
            {
                float currentPercent = Mathf.Lerp(startPercent, endPercent, lerpValue);
                // Truncated on each frame; the completion callback sets the exact end value.
                currentXP = (int)Mathf.Lerp(startPoints, endPoints, lerpValue);

                paintDots(currentPercent);
            },
            () =>
            {
                currentXP = endPoints;
                paintDots(endPercent);

                if (willLevelUp)
                {
                    StartCoroutine(FlashDotBar());
                }
            });
        }
    }

    /// <summary>
    /// Alternates incomplete and completed three times through the "FlashTheDot" notification,
    /// holding each colour for dotFlashTime.
    /// </summary>
    private IEnumerator FlashDotBar()
    {
        NotificationServer.instance.postNotification("FlashTheDot", incompleteColor);
        yield return new WaitForSeconds(dotFlashTime);
        NotificationServer.instance.postNotification("FlashTheDot", completedColor);
        yield return new WaitForSeconds(dotFlashTime);
        NotificationServer.instance.postNotification("FlashTheDot", incompleteColor);
        yield return new WaitForSeconds(dotFlashTime);
        NotificationServer.instance.postNotification("FlashTheDot", completedColor);
        yield return new WaitForSeconds(dotFlashTime);
        NotificationServer.instance.postNotification("FlashTheDot", incompleteColor);
        yield return new WaitForSeconds(dotFlashTime);
        NotificationServer.instance.postNotification("FlashTheDot", completedColor);
        yield return new WaitForSeconds(dotFlashTime);
        yield return null;
    }
}
