/*
 * Three-level feedback grading, numbered Severe 0, Warning 1, Acceptable 2.
 */
namespace Common.MajorFeedback
{
  public enum FeedbackType  { Severe, Warning, Acceptable  };
}
