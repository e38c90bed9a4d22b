/*
 * Singleton parent for all indicators, which supplies their RenderCamera. clearMeter destroys
 * every active object under it that carries a MeterController.
 */
using UnityEngine;

public class EX2D_IndicatorManager : EL_Singleton<EX2D_IndicatorManager> {
	public Camera RenderCamera;

    protected override void Initialize()
    {
        
    }

    public void clearMeter()
    {
        // Searches the whole hierarchy under the singleton instance, including nested children.
        MeterController[] _controller = EL_Singleton<EX2D_IndicatorManager>.GetInstance().GetComponentsInChildren<MeterController>();

        if (_controller.Length > 0)
        {
            foreach (MeterController _Mt in _controller)
            {
                GameObject.Destroy(_Mt.gameObject);
            }
        }
    }
}
