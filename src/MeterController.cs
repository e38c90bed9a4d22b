using UnityEngine;

/// <summary>
/// The meter over a character: its piece's share in percent, a bar whose x scale is the share
/// against the ideal one (1 is ideal, capped at 2), and the grade's stars.
/// </summary>
public class MeterController : MonoBehaviour
{
	public exSpriteFont RateText;
	public Transform Bar;
	public GameObject[] Stars = new GameObject[0];
	// Indicator margins for a meter above the character and for one below it.
	public Vector2 UpsideMargin;
	public Vector2 DownsideMargin;

	public void SetRate( float iRate, float iIdealValue, int iStar, bool iIsUpside )
	{
		RateText.text = Mathf.RoundToInt( iRate * 100f ) + "%";
		RateText.Commit();
		Bar.localScale = new Vector3( Mathf.Clamp( iRate / iIdealValue, 0f, 2f ), Bar.localScale.y, Bar.localScale.z );
		for( int i = 0; i < Stars.Length; i++ )
		{
			Stars[i].SetActiveRecursively( i < iStar );
		}
		GetComponent<EX2D_Indicator>().Margin = iIsUpside ? UpsideMargin : DownsideMargin;
	}
}
