/*
 * DTO form of the term and measure-unit pair, with each side a DTO.
 */
namespace Zaltavan.School.Terms;

public class TermWithNavigationPropertiesDto
{
    public TermDto Term { get; set; }

    public TermMeasureUnitDto TermMeasureUnit { get; set; }
}
