/*
 * A plain list of strings that adds nothing to List<string>.
 */
using System.Collections.Generic;

namespace Telnotra.Data.Commands
{
    public class ParameterDefinitionList : List<string>
    {
        public ParameterDefinitionList()
            : base()
        {

        }
    }
}
