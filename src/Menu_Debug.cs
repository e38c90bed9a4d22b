/*
 * Debug panel whose buttons edit the player's saved progress and credits directly; after any
 * button, handled or not, it slides out to the right and the opening menu slides in.
 */
using UnityEngine;

public class Menu_Debug : EX2D_GUIController
{
    /// <summary>
    /// Target rank for ReGenerateRank, kept between 0 and 26 after each change.
    /// </summary>
    int rank;
    public override void Open(string animationName)
    {
        base.Open(animationName);
    }

    protected override bool OnTouchMoved(Vector3 aDeltaPosition)
    {
        return base.OnTouchMoved(aDeltaPosition);
    }

    protected override void PlayOpenAnimation(string animationName)
    {
        base.PlayOpenAnimation(animationName);
        EX2D_GUITransition.ExecAnimation(gameObject, animationName);
    }

    public override void OnOpened()
    {
        base.OnOpened();
    }

    protected override void PlayCloseAnimation(string animationName)
    {
        base.PlayCloseAnimation(animationName);
        EX2D_GUITransition.ExecAnimation(gameObject, animationName);
    }

    public override void OnClosed()
    {
        base.OnClosed();
    }

    public override void OnButtonPressed(EX2D_Button iButton)
    {
        switch (iButton.name)
        {
            case "Close":
                {
                    // OnEscape is empty here, so the shared close step below still runs.
                    OnEscape();
                }
                break;
            case "AddRank":
                // The increment happens before clamping, so pressing AddRank at 26 stores 27 and
                // ReGenerateRank clamps it back to 26.
                ReGenerateRank(++rank);
                break;
            case "SubRank":
                ReGenerateRank(--rank);
                break;
            case "AllClear":
                {
                    EL_Singleton<PlayerController>.GetInstance().AllClear();
                }
                break;
            case "AddCredit10":
                {
                    EL_Singleton<PlayerController>.GetInstance().Credit += 10;
                }
                break;
            case "AddCredit20":
                {
                    EL_Singleton<PlayerController>.GetInstance().Credit += 20;
                }
                break;
            case "ClearLoginRoulette":
                {
                    EL_Singleton<PlayerController>.GetInstance().ServerBootTime = System.DateTime.MinValue;
                }
                break;              
            case "ForceCredit1":
                {
                    EL_Singleton<PlayerController>.GetInstance().Credit = 1;
                    EL_Singleton<PlayerController>.GetInstance().PurchasedCredit = 0;
                }
                break;
            default:
                break;
        }

        Close("RightOut");
        GUIManager.GetMenu<Menu_Opening>().Open("RightIn");
    }

    /// <summary>
    /// Marks a prefix of stages as played with three stars so the star total tracks rank / 26 of
    /// the maximum. Integer division comes first: with 52 stages the total is 156, 156 / 26 = 6,
    /// and rank 3 gives a target of 18; stages are marked while the running score 0, 3, ..., 18 is
    /// at most 18, so stages 0 to 6 get three stars and the rest are reset to unplayed with zero.
    /// Rank 0 still marks the first stage.
    /// </summary>
    private void ReGenerateRank(int r)
    {
        rank = Mathf.Clamp(r, 0, 26);
        int totalScore = EL_Singleton<PlayerController>.GetInstance().StagePlayed.Count * 3;
        int targetScore = totalScore / 26 * rank;
        int currentScore = 0;
        for (int i = 0; i < EL_Singleton<PlayerController>.GetInstance().StagePlayed.Count; i++)
        {
            if (currentScore <= targetScore)
            {
                EL_Singleton<PlayerController>.GetInstance().StagePlayed[i] = true;
                EL_Singleton<PlayerController>.GetInstance().StageStars[i] = 3;
            }
            else
            {
                EL_Singleton<PlayerController>.GetInstance().StagePlayed[i] = false;
                EL_Singleton<PlayerController>.GetInstance().StageStars[i] = 0;
            }
            currentScore += 3;
        }
    }

    public override void OnEscape()
    {

    }

    protected override bool OnTouchEnded()
    {
        return base.OnTouchEnded();
    }
}
