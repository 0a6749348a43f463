/*
 * Tutorial set built around a bud and a static mirror, with checks that activate steps from their
 * state. The final step unblocks the bud's finish and records the tutorial achievement. Tapping
 * the bud once it is activated and unblocked switches the tutorial object off.
 */
using UnityEngine;

public class TutorialSet1_4 : TutorialSetBase {
    public BudObject bud;
    public MirrorObject staticMirror;

    public TutorialStep step4_4;
    public TutorialStep step4_5;
    public TutorialStep step4_6;
    public BubbleHelper textHelper4_6;

    protected override void CustomInit() {
        bud.TapEvent += BudTouch;
    }

    protected override void OnEvent(
        GameObject sender,
        TutorialEventType eventType,
        bool isCompleteEvent) {
    }

    private void CheckStep4_4() {
        // Step 4-4 is shown only while the mirror is not yet activated.
        if (staticMirror.objectState != LevelObjectState.ACTIVATED) {
            ActivateStep(step4_4, false);
        }
    }

    private void CheckStep4_5() {
        if (bud.objectState == LevelObjectState.ACTIVATED
            && bud.isFinishBlocked) {
            ActivateStep(step4_5, false);
        }
    }

    /// <summary>
    /// Shows the final step, sizes its bubble with the localized text, then lets the bud finish and
    /// grants the achievement.
    /// </summary>
    private void CheckStep4_6() {
        ActivateStep(step4_6, false);
        textHelper4_6.SetupBubble(LocaleManager.GetText("TutorialStep4-6"));
        bud.UnblockFinish();
        SingleScript<AchManager>.instance.AchievementDone("AchTutorCompleted");
    }

    private void BlockBud() {
        bud.BlockFinish();
    }

    private void UnblockBud() {
        bud.UnblockFinish();
    }

    /// <summary>
    /// The tutorial is switched off only when the bud is activated and its finish is no longer
    /// blocked.
    /// </summary>
    private void BudTouch() {
        if (!bud.isFinishBlocked && bud.objectState == LevelObjectState.ACTIVATED) {
            gameObject.SetActive(false);
        }
    }
}
