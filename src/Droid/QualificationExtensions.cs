/*
 * Tells whether a qualification has a non-null, non-empty subject list.
 */
using Dalvinia.Data;

namespace Dalvinia.Droid
{
  public static class QualificationExtensions
  {
    public static bool HasSubject(this Qualification qualification)
    {
      return qualification.Subjects != null && qualification.Subjects.Count > 0;
    }
  }
}
