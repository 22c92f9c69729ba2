using UnityEngine;

public static class UnityScreenCoordsUtils
{
  private static float native_width = 960f;
  private static float native_height = 540f;
  
  public static void ScaleUpUIMatrix()
  {
    // Scaling is in whole steps only: 1919x1079 gives 1, and 1920x1080 gives 2, capped at 10.
    float scaleX = Mathf.Clamp((float)Mathf.FloorToInt (Screen.width / native_width), 1, 10);
    float scaleY = Mathf.Clamp((float)Mathf.FloorToInt (Screen.height / native_height), 1, 10);
    
    // The 25-pixel translation is applied before the scale, so the content origin sits 25 pixels
    // in from the corner.
    GUI.matrix = Matrix4x4.TRS(new Vector3(25, 25, 0), Quaternion.identity, new Vector3(scaleX, scaleY, 1));
  }
  
  public static int GetScreenSizeBasedFontZie()
  {
    // Based on the width and height, use whichever one that is less 
    // This is not a good solution for when you have only one dimension to work with
    return Mathf.RoundToInt (Mathf.Min (Screen.width, Screen.height) / 20f);
  }
  
  public static void AdjustSkinFontSizes()
  {
    int dynamicFontSize = GetScreenSizeBasedFontZie();
    GUI.skin.textField.fontSize = dynamicFontSize;
    GUI.skin.button.fontSize = dynamicFontSize;
  }

}
