/*
 * In-game overlay for a stage: it shows the stage number, the number of cut pieces against the
 * number of characters, and a tap-to-continue hint, and shows a start title once opened. Pause
 * requests, from the pause button or from escape, open a yes/no pause dialog that either abandons
 * the stage and returns to the common and stage menus or resumes play. Both paths run only while
 * the player's tutorial status is true.
 */
using UnityEngine;

public class Menu_Face : EX2D_GUIController
{
    public exSpriteFont TextStageNumber;
    public exSpriteFont TextCutCount;
    public exSpriteFont TextTapToNext;
    public GameObject StartTitle;
    /// <summary>
    /// Gates OnEscape and is reset to true on every Open.
    /// </summary>
    public bool IsOnEscape=true;
    public override void Open(string animationName)
    {
        StartTitle.SetActiveRecursively(false);
        // CurrentStage is zero-based here, so stage 0 is labelled "Stage1".
        TextStageNumber.text = "Stage" + (EL_Singleton<PlayerController>.GetInstance().CurrentStage + 1);
        base.Open(animationName);
        ShowCuttingCount();
        ShowTapToNext(false);
        IsOnEscape = true;
    }

    public override void Close(string animationName)
    {
        base.Close(animationName);
    }

    protected override void AssignLocalizedStrings()
    {
    }

    protected override void PlayOpenAnimation(string animationName)
    {
        base.PlayOpenAnimation(animationName);
        EX2D_GUITransition.ExecAnimation(gameObject, animationName);
    }

    public override void OnOpened()
    {
        base.OnOpened();
        // The title's state is set before it is reactivated.
        StartTitle.GetComponent<StartTitle>().SetState();
        StartTitle.SetActiveRecursively(true);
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
            case "Pause":
                {
                    //먹기 튜토리얼일때는 팝업을 띄우지 않는다.
                    if (EL_Singleton<PlayerController>.GetInstance().GetTutorialStatus())
                    {
                        // Play is paused through OutGame as soon as the dialog opens; any answer
                        // except NO abandons the stage, while NO resumes through InGame.
                        EX2D_Dialog d_ = GUIManager.GetMenu<Menu_PauseDialog>().OpenDialog("Default", "Pause ?", EX2D_DialogType.YESNO);
                        GameRules.sInstance.OutGame();
                        d_.CallBack = delegate(EX2D_DialogButtonType buttonType)
                        {
                            if (buttonType != EX2D_DialogButtonType.NO)
                            {
                                SoundController.PlayBGM(BGMClips.MAIN_BGM);
                                // Abandoning closes this overlay, clears the level and all split
                                // pieces and food, then brings back the common and stage menus.
                                Close("DefaultClose");
                                GameRules.sInstance.ClearLevel();

                                EL_Singleton<SplitObjectController>.GetInstance().ClearAllSplitList();
                                EL_Singleton<SplitObjectController>.GetInstance().ClearFoodObject();

                                GUIManager.GetMenu<Menu_Common>().Open("RightIn");
                                GUIManager.GetMenu<Menu_Stage>().Open("RightIn");
                            }
                            else
                            {
                                GameRules.sInstance.InGame();
                            }
                        };
                    }

                    break;
                }
        }
    }

    public void ShowCuttingCount()
    {
        // Colours are reset to white on every call, so the red warning lasts only while the count
        // exceeds the total.
        TextCutCount.botColor = Color.white;
        TextCutCount.topColor = Color.white;
        int c = EL_Singleton<SplitObjectController>.GetInstance().SplitObjectList.Count;
        int t = GameRules.sInstance.Peps.Count;
        TextCutCount.text = c + "/" + t;
        // More pieces than characters, for example 5/4, turns the text red and punches its scale.
        if (c > t)
        {
            TextCutCount.botColor = Color.red;
            TextCutCount.topColor = Color.red;
            iTween.PunchScale(TextCutCount.gameObject, Vector3.one * 1.2f, 0.3f);
        }
    }

    public void ShowTapToNext(bool flag)
    {
        this.TextTapToNext.enabled = flag;
    }
    
    #region Escape

    public override void OnEscape()
    {

        if (IsOnEscape)
        {
            base.OnEscape();

                // Scaling from one to one only delays OpenPauseMenu by 0.15 seconds.
                iTween.ScaleTo(gameObject, iTween.Hash(
                "scale", Vector3.one,
                "easetype", iTween.EaseType.easeOutBack,
                "time", 0.15f,
                "oncomplete", "OpenPauseMenu",
                "oncompletetarget", gameObject
                ));
        }
    }

    public void OpenPauseMenu()
    {
            // Unlike the pause button, this also requires the pause dialog's IsOnEscape to be
            // false.
            if (EL_Singleton<PlayerController>.GetInstance().GetTutorialStatus() && !GUIManager.GetMenu<Menu_PauseDialog>().IsOnEscape)
            {
                EX2D_Dialog d_ = GUIManager.GetMenu<Menu_PauseDialog>().OpenDialog("Default", "Pause ?", EX2D_DialogType.YESNO);
                GameRules.sInstance.OutGame();
                d_.CallBack = delegate(EX2D_DialogButtonType buttonType)
                {
                    if (buttonType != EX2D_DialogButtonType.NO)
                    {
                        SoundController.PlayBGM(BGMClips.MAIN_BGM);
                        Close("DefaultClose");
                        GameRules.sInstance.ClearLevel();

                        EL_Singleton<SplitObjectController>.GetInstance().ClearAllSplitList();
                        EL_Singleton<SplitObjectController>.GetInstance().ClearFoodObject();

                        GUIManager.GetMenu<Menu_Common>().Open("RightIn");
                        GUIManager.GetMenu<Menu_Stage>().Open("RightIn");
                    }
                    else
                    {
                        GameRules.sInstance.InGame();
                    }
                };
            }
    }

    #endregion
}
