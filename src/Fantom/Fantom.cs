/*
 * The Fantom namespace, which UINpcIcon, UISabotOsBgParticle and UISabotOsFooter import. None of
 * them uses a type from it, so it holds none.
 */
namespace Fantom
{
}
