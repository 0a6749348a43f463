/// <summary>
/// Holds one achievement's name, service id, required count and progress. It counts as done once
/// progress reaches or passes required, so progress above required, e.g. 30 of 25, still reads as
/// done.
/// </summary>
public class AchievementDescription {
    public AchievementDescription(string name, string id, int required, bool isCumulative) {
        this.name = name;
        this.id = id;
        this.required = required;
        this.isCumulative = isCumulative;
    }

    public string name { get; private set; }
    public string id { get; private set; }
    public int progress { get; private set; }
    public int required { get; private set; }
    public bool isCumulative { get; private set; }

    public bool isDone { get { return progress >= required; } }

    public void SetProgress(int value) {
        progress = value;
    }

    public void IncreaseProgress() {
        progress += 1;
    }
}
