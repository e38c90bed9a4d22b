/*
 * Fills one row of a ranking list from a RankingElement. Set clears the row for rank 0. For ranks
 * 1 to 3 it shows a loaded icon prefab and hides the number; above 3 it shows the number.
 * SetOutOfRank shows a localized label at a smaller scale instead. At most one icon exists per
 * row, because every path that changes it goes through ReleaseIcon. ChangeFrameColor swaps the row
 * background to mark the player's own rank.
 */
using UnityEngine;

/// <summary>
///ランキングのListに表示するコンテンツのスクリプト
/// </summary>

public class RankingContents : MonoBehaviour {
	public exSpriteFont Rank;
    public exSpriteFont Name;
    public exSpriteFont Score;
    public Transform RankIconLocator;

   GameObject rankIcon = null;
	
    public void Set(RankingElement elem) {
        if (elem.userRanking == 0) {
            Clean();
            return;
        }

        if ((0 < elem.userRanking) && (elem.userRanking <= 3)) {
            CreateIcon(elem.userRanking);
        } else {
            ReleaseIcon();
        }

        //Rankは4位以下の場合のみ表示する
        Rank.enabled = elem.userRanking > 3;
        Rank.text = elem.userRanking.ToString();
        Rank.scale = new Vector2(0.5f, 0.5f);
        Name.text = elem.userName.ToString();
        Score.text = elem.userScore.ToString() + "pt";
    }
    
    void CreateIcon(int rank) {
        ReleaseIcon();

		// Loads "Ranking/Rank" plus the rank, for example "Ranking/Rank2", and places it at the
		// locator's origin.
		GameObject iconObject = Instantiate(Resources.Load("Ranking/Rank"+rank)) as GameObject;
        iconObject.transform.parent = RankIconLocator.transform;
        iconObject.transform.localPosition = Vector3.zero;
        rankIcon = iconObject;
    }
    
    void ReleaseIcon() {
        if (rankIcon != null) {
            Destroy(rankIcon);
            rankIcon = null;
        }
    }
	
	/// <summary>
	/// Leaves Rank.enabled as it was.
	/// </summary>
	public void Clean() {
		Rank.text = string.Empty;
		Rank.scale = new Vector2(0.5f,0.5f);
		Name.text = string.Empty;
		Score.text = "0pt";
		ReleaseIcon();
	}
  
   public void SetOutOfRank(RankingElement elem) {
        Rank.enabled = true;
        Rank.text = GameString.GetString("RANKING_OUT_OF_RANK");
        Rank.scale = new Vector2(0.4f, 0.4f);
        Name.text = elem.userName.ToString();
        Score.text = elem.userScore + "pt";
        ReleaseIcon();
    }
    
    public void ChangeFrameColor(bool isMyRank) {
        
        exSprite spo =  this.gameObject.GetComponent<exSprite>();

        if (spo != null) {
			int indexSuccess = spo.atlas.GetIndexByName("rankbg_your");
			int indexDefault = spo.atlas.GetIndexByName("rankbg");
			// Picks between "rankbg_your" and "rankbg" in the sprite's own atlas; without an
			// exSprite nothing changes.
			spo.SetSprite(spo.atlas,isMyRank ? indexSuccess : indexDefault);
			spo.Commit();
		}
    
    }
	
}
