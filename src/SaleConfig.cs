using System;

/// <summary>
/// model to store the information about a sale, aligned with parameters
/// as defined in server
/// </summary>
[Serializable]
public class SaleConfig {
    public BadgeConfig badgeConfig;
    public TimerConfig timerConfig;

    public override string ToString() {
        // Throws if either nested config is null.
        return string.Format("[SaleConfig] badgeConfig: {0} timerConfig: {1}",
            badgeConfig.ToString(),
            timerConfig.ToString());
    }
}
