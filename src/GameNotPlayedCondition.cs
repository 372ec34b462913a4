/*
 * Matches the GameNotPlayed condition: true unless the logged-in player's applications list
 * contains the id given as value. The operator is ignored, and a missing player or list counts as
 * not played.
 */
using Fenlera;

using DavinciConnector;


[ConditionIdentifier("GameNotPlayed")]
public class GameNotPlayedCondition : IConditionEvaluator {

  public bool Evaluate(string operatr, object value) {
    var user = Spitfire.UserMethods.Player;

    if (user != null) {       
      if (user.applications != null) {
        var applicationId = System.Convert.ToInt32(value);
        
        for (var i = 0; i < user.applications.Count; ++i) {
          if (user.applications[i] == applicationId) {
            return false;
          }
        }
      }
    }

    return true;
  }
}
