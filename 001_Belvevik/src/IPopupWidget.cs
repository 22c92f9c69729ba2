/*
 * Contract for a popup body that takes arbitrary arguments and reports its texture, background
 * height, grayscale and close-button needs.
 */
using UnityEngine;
using Belvevik.Shared.UI;

public interface IPopupWidget {
	void SetData(params object[] args);
    bool IsImageGrayScale();
    bool ShowCloseButton();
    string GetTexturePath();
    float GetBgHeight();
}
