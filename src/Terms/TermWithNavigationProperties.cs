/*
 * Pairs a Term entity with its measure unit entity as one result.
 */
namespace Zaltavan.School.Terms;

public class TermWithNavigationProperties
{
    public Term Term { get; set; }

    public TermMeasureUnit TermMeasureUnit { get; set; }
}
