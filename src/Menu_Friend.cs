/*
 * Builds the friend-invite menu, which shows how many invite rewards remain out of a fixed limit
 * of five and hands invite actions to Native. Open asks Native for an invite check, shows the
 * remaining count and disables the ID input once the player has been invited. InvitationSucceed
 * and InvitationOwnerSucceed grant rewards through the PlayerController singleton and then redraw
 * the count. Both rely on GetLastInviteCount, which reads the shared InviteCount.
 */
using UnityEngine;

public class Menu_Friend : EX2D_GUIController {
    public exSpriteFont DescriptionText;
    public exSpriteFont FriendCountText;
    public GameObject ButtonInput;

    public override void Open( string animationName ) {
        base.Open( animationName );
        Native.RequestInviteCheck();
        FriendCountText.text = string.Format(GameString.GetString("FRIEND_COUNT_FORMAT"),GetLastInviteCount());
        // Once Invited is set, the ID input button stays disabled, so the player cannot enter
        // another inviter's ID.
        if (EL_Singleton<PlayerController>.GetInstance().Invited)
            ButtonInput.GetComponent<EX2D_Button>().Disable();
    }

    protected override void PlayOpenAnimation( string animationName ) {
        base.PlayOpenAnimation( animationName );
        EX2D_GUITransition.ExecAnimation( gameObject, animationName );
    }

    protected override void PlayCloseAnimation( string animationName ) {
        base.PlayCloseAnimation( animationName );
        EX2D_GUITransition.ExecAnimation( gameObject, animationName );
    }

    /// <summary>
    /// Buttons are matched by their GameObject name. A name not listed here does nothing.
    /// </summary>
    public override void OnButtonPressed( EX2D_Button iButton ) {
        switch( iButton.name ) {
        case "Close":
            OnEscape();
            break;
        case "Invite":
            Native.RequestInviteCreate();
            break;
        case "ID":
            Native.ShowInviteInput();
            break;
        }
    }

    public override void OnEscape() {
        base.OnEscape();
        Close( "DownOut" );
        GUIManager.GetMenu<Menu_Common>().Open( "DownIn" );
    }

    /// <summary>
    /// Grants the invitee reward and redraws the remaining count. It then sets Invited, so the next
    /// Open disables the ID input.
    /// </summary>
    public void InvitationSucceed( string value ) {
        EL_Singleton<PlayerController>.GetInstance().AddInviteReward();
        FriendCountText.text =string.Format(GameString.GetString("FRIEND_COUNT_FORMAT"),GetLastInviteCount());
        EL_Singleton<PlayerController>.GetInstance().Invited = true;
    }

    public void InvitationOwnerSucceed(string aCountString)
    {
        // int.Parse throws on text that is not a number, so no reward or redraw happens for such
        // input.
        int invitedCount = int.Parse(aCountString);
        Debug.Log("INVITECOUNT : "+ invitedCount);
        Debug.Log("INVITECOUNTLOCAL : "+ EL_Singleton<PlayerController>.GetInstance().InviteCount);
        // Counts above the limit of five skip the reward, and the stored InviteCount is left as it
        // was.
        if (invitedCount <= 5)
        {
            // Only the increase since the last stored count is rewarded. For example, a count of 4
            // with a stored count of 1 gives a reward of 3 and stores 4. A count equal to or below
            // the stored one gives nothing.
            int invitedAddCount = invitedCount - EL_Singleton<PlayerController>.GetInstance().InviteCount;
            if (invitedAddCount>0)
            {
                EL_Singleton<PlayerController>.GetInstance().AddInviteOwnerReward(invitedAddCount);
                GUIManager.GetMenu<Menu_Dialog>().OpenDialog("Default", GameString.GetString("FRIEND_INVITE_REWARD"), EX2D_DialogType.OK).CallBack = null;	
                EL_Singleton<PlayerController>.GetInstance().InviteCount = invitedCount;
            }
        }
        FriendCountText.text =string.Format(GameString.GetString("FRIEND_COUNT_FORMAT"),GetLastInviteCount());
        
    }

    /// <summary>
    /// Returns how many invites remain before the limit. For example, an InviteCount of 3 returns
    /// 2, and a count of 5 or more returns 0, never a negative number.
    /// </summary>
    public static int GetLastInviteCount(){
        const int inviteLimit = 5;
        if (inviteLimit > EL_Singleton<PlayerController>.GetInstance().InviteCount)
            return inviteLimit - EL_Singleton<PlayerController>.GetInstance().InviteCount;
        return 0;
    }
}
