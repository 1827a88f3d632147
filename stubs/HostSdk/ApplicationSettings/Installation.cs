// Stands in for the host SDK's Rhino.ApplicationSettings.Installation: the kinds of licence an install runs under.
namespace Rhino.ApplicationSettings
{
  public enum Installation
  {
    Undefined = 0,
    Commercial,
    Educational,
    EducationalLab,
    NotForResale,
    NotForResaleLab,
    Beta,
    BetaLab,
    Evaluation,
    Corporate,
    EvaluationTimed
  }
}
