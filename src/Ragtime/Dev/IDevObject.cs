/*
 * Declares the operations that produce analysis text, a DataContainer of code info, and backend,
 * web, CLI, manifest and database tool outputs.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Ragtime.Dev
{
    public interface IDevObject
    {
        string PrepareCodeAnalisys();

        DataContainer GetCodeInfo();

        string GenerateBackend(JObject codeInfoData);
            
        string GenerateWeb(JObject codeInfoData);
            
        string GenerateCli();

        Unit.Manifest GenerateManifest(JObject codeInfoData);

        (string db, IEnumerable<string> json) GenerateDbTool(string tranId);
    }
}
