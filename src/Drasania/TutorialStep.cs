/*
 * Names each tutorial step; implicit values run from 0 (Step1_1) to 24 (Step9), so adding a step
 * mid-list renumbers those after it.
 */
namespace DrasaNia
{
    // The tutorial's steps, in order.
    public enum TutorialStep
    {
        Step1_1,
        Step1_2,
        Step1_3,
        Step2_1,
        Step2_2,
        Step3_1,
        Step3_2,
        Step4_1,
        Step4_2,
        Step4_3,
        Step4_4,
        Step5_1,
        Step5_2,
        Step5_3,
        Step6_1,
        Step6_2,
        Step6_3,
        Step7_1,
        Step7_2,
        Step7_3,
        Step7_4,
        Step8_1,
        Step8_2,
        Step8_3,
        Step9
    }
}
