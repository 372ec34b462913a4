using System;

/// <summary>
/// model to store the information about a product badge, as defined in server
/// </summary>
[Serializable]
public class BadgeConfig {
    public bool IsEnabled = false;
    public string Image;
    public string ImageUrl;
    public string Label;
    public string LabelKey;
    public string BackgroundColor = "#FF4F99";

    public override string ToString() {
        return string.Format(
                "[BadgeConfig] Image: {0} ImageUrl: {1} Label: {2} LabelKey: {3} BackgroundColor: {4} ",
                Image,
                ImageUrl,
                Label,
                LabelKey,
                BackgroundColor);
    }
}
