/*
 * Delegate for callbacks receiving a page group name and a page name.
 */
using Talrerio.SBConnect2.AE9.Library;

namespace Talrerio.SBConnect2.AE9.ViewModels.Voice
{
	public delegate void ProductPageNavigatingDelegate(string groupName, string pageName);
}
