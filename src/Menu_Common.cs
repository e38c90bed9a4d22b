/*
 * Drives the shared header bar shown above the world and stage menus: it shows the player's star
 * total, honor title and frame, credit count and refill countdown, and forwards some transitions
 * to a sub-panel. The sub-panel is re-pointed on each OnUpdateSub call to the stage menu when that
 * is active and to the world menu otherwise. Header buttons close the bar and sub-panel upward
 * before opening a full-screen menu, and the escape handler steps back from stage to world and
 * from world to the opening menu.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu_Common : EX2D_GUIController
{
    public exSpriteFont TextTotalStar;
    public exSpriteFont TextHonor;
    public exSpriteFont TextCredit;
    public exSpriteFont TextLeftTime;
    public exSprite HonorFrame;
    public EX2D_GUIController SubPanel;
    public GameObject HelpButton;
    public GameObject ShopButton;
    public GameObject ConfigButton;
    public GameObject RankingButton;
    public GameObject InviteButton;
    public GameObject KumaButton;
    /// <summary>
    /// Gates OnEscape; reset to true on every Open.
    /// </summary>
    public bool IsOnEscape=true;
    private List<GameObject> mStageButtonList = new List<GameObject>();



    public override void Open( string animationName )
    {
        UpdateLeftTime();		
		base.Open( animationName );     
        TextTotalStar.text = EL_Singleton<PlayerController>.GetInstance().GetAllStarsText();
        TextHonor.text = EL_Singleton<PlayerController>.GetInstance().GetCurrentHonorName();
        // Groups honor indices in fives and clamps to frames 1 through 6: index 17 gives 17 / 5 =
        // 3, plus 1, so sprite "rank4"; index 40 gives 8, clamped to 5, so "rank6".
        int HonorFrameType= Mathf.Clamp(EL_Singleton<PlayerController>.GetInstance().GetCurrentHonorIndex() / 5,0,5) +1;
        int HonorFrameSpriteIndex = HonorFrame.atlas.GetIndexByName("rank" + HonorFrameType.ToString());

        HonorFrame.SetSprite(HonorFrame.atlas, HonorFrameSpriteIndex, false);
        HonorFrame.Commit();

        // Frames 1 to 3 get black honor text and frames 4 to 6 white.
        TextHonor.topColor = (HonorFrameType < 4) ? Color.black : Color.white;
        TextHonor.botColor = (HonorFrameType < 4) ? Color.black : Color.white;
        TextHonor.Commit();
        
        // Only "DownIn" also opens the sub-panel; other animations open the bar alone.
        if (animationName == "DownIn")
        {
            SubPanel.Open("DownIn");
        }
        IsOnEscape = true;
        KumaButton.SetActiveRecursively(false);
    }
    protected override void PlayOpenAnimation( string animationName )
    {
        base.PlayOpenAnimation( animationName );     
        EX2D_GUITransition.ExecAnimation(gameObject, animationName);
    }
	public override void Close( string animationName )
	{
        base.Close(animationName);
        // Only "DownOut" and "LeftOut" are passed on to the sub-panel.
        if (animationName == "DownOut")
        {
            SubPanel.Close("DownOut");
        }
        if (animationName == "LeftOut")
        {
            SubPanel.Close("LeftOut");
        }
	}
    protected override void PlayCloseAnimation( string animationName )
    {
        base.PlayCloseAnimation( animationName );
        EX2D_GUITransition.ExecAnimation(gameObject, animationName);
    }
    public override void OnClosed()
    {
        base.OnClosed();
    }

    protected override void OnUpdateSub()
    {
        base.OnUpdateSub();
        UpdateLeftTime();

        // Reassigned on each call, so the header buttons act on whichever of the two menus is
        // showing.
        if (GUIManager.GetMenu<Menu_Stage>().gameObject.active)
        {
            SubPanel = GUIManager.GetMenu<Menu_Stage>();
        }
        else
            SubPanel = GUIManager.GetMenu<Menu_World>();
    }


    public void UpdateLeftTime()
    {
        TextCredit.text = GameString.GetString("CROSS") + EL_Singleton<PlayerController>.GetInstance().GetCredit();
        // A left time of -1 means no refill is pending, so the full-credit message is shown at the
        // larger 0.45 scale instead of the 0.35 countdown.
        if (EL_Singleton<PlayerController>.GetInstance().GetLeftTimeForCredit() != -1)
        {
            TextLeftTime.text = string.Format(GameString.GetString("CREDIT_LEFTTIME"), EL_Singleton<PlayerController>.GetInstance().GetLeftTimeForCredit());
            TextLeftTime.scale = new Vector2(0.35f, 0.35f);
        }
        else
        {
            TextLeftTime.text = string.Format(GameString.GetString("CREDIT_FILLED"));
            TextLeftTime.scale = new Vector2(0.45f, 0.45f);
        }
    }

    public override void OnEscape()
    {
        if (IsOnEscape)
        {
            // From the stage menu, escape returns to the world menu and instantiates world data
            // set 5; from the world menu it closes this bar too and returns to the opening menu.
            // base.OnEscape runs in either case while IsOnEscape is true.
            if (GUIManager.GetMenu<Menu_Stage>().gameObject.active)
            {
                GUIManager.GetMenu<Menu_Stage>().Close("LeftOut");
                GUIManager.GetMenu<Menu_World>().Open("RightIn");
                DataSetList<WorldSet, Worlds>.Get(5).Instantiate();
            }
            else if (GUIManager.GetMenu<Menu_World>().gameObject.active)
            {
                this.Close("LeftOut");
                GUIManager.GetMenu<Menu_World>().Close("LeftOut");
                GUIManager.GetMenu<Menu_Opening>().Open("LeftIn");
            }            
            base.OnEscape();
        }
    }

    public override void OnButtonTouched(EX2D_Button iButton)
    {
        base.OnButtonTouched(iButton);

        switch (iButton.name)
        {
            // Each of these full-screen menus replaces both the bar and the current sub-panel, all
            // moving upward.
            case "Option":
                {                   
                    this.Close("UpOut");
                    SubPanel.Close("UpOut");
                    GUIManager.GetMenu<Menu_Setting>().Open("UpIn");
                }
                break;
            case "Shop":
                {                   
                    this.Close("UpOut");
                    SubPanel.Close("UpOut");
                    GUIManager.GetMenu<Menu_Shop>().Open("UpIn");
                }
                break;
            case "Rank":
                {
                    this.Close("UpOut");
                    SubPanel.Close("UpOut");
                    GUIManager.GetMenu<Menu_Ranking>().Open("UpIn");
                }
                break;
            case "Friend":
                {
                    this.Close("UpOut");
                    SubPanel.Close("UpOut");
                    GUIManager.GetMenu<Menu_Friend>().Open("UpIn");
                }
                break;
            case "Help":
                {
                    this.Close("UpOut");
                    SubPanel.Close("UpOut");
                    GUIManager.GetMenu<Menu_Help>().Open("UpIn");
                }
                break;
            case "Kuma":
                {
                    Native.goDeveloperSite();
                    // Restores the button's scale after the external call.
                    iButton.transform.localScale = new Vector3(1f, 1f, 1f);
                }
                break;
            case "Close": { OnEscape(); } break;
            default:
                break;
        }
    }

    /// <summary>
    /// Hides the ranking and invite buttons and lays the remaining three out 72 units apart at
    /// -144, -72 and 72.
    /// </summary>
    public void ButtonSettingForIphone()
    {
        RankingButton.SetActiveRecursively(false);
        InviteButton.SetActiveRecursively(false);
        HelpButton.transform.localPosition = new Vector3(-144f, 0, 0);
        ShopButton.transform.localPosition = new Vector3(-72f, 0, 0);
        KumaButton.transform.localPosition = new Vector3(72f, 0, 0);
    }

}
