using BelsaRel.BridgeApp;
using System;
using System.Collections.Generic;

namespace BelsaRel.PBridge
{
    public class CommandLine : BridgeApp.CommandLine
    {
        /// <summary>
        /// Extract first & second parameters from the specified text
        /// </summary>
        /// <param name="text"></param>
        protected override void ParseParameters(string text)
        {
            // Tokenize the parameters and check them
            List<string> parameters = Tools.String.Tokenize(text);
            int parameterCount = parameters.Count;

            if (parameterCount > 2)
                throw new ArgumentException("PBridge command lines cannot have more than 2 parameters");

            // Assign the first and second parameters
            FirstParameter = parameterCount > 0 ? parameters[0] : null;
            SecondParameter = parameterCount > 1 ? parameters[1] : null;
        }
    }
}
