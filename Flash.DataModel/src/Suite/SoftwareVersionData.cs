/*
 * Turns a JSON array of software descriptions into objects. Each object holds a build date,
 * download URL, name and version, read as strings by keys from SuiteConstants.
 */
using System.Collections.Generic;
using Flash.DataModel.Constants;
using Newtonsoft.Json.Linq;

namespace Flash.DataModel.Suite;

public class SoftwareVersionData
{
    public SoftwareVersionData(JToken jNode)
    {
        // Each key must be present: a missing key yields null from the indexer, and ToString then
        // throws; the ! only silences the compiler.
        BuildDate = jNode[SuiteConstants.Software.BuildDate]!.ToString();
        DownloadUrl = jNode[SuiteConstants.Software.DownloadUrl]!.ToString();
        SoftwareName = jNode[SuiteConstants.Software.Name]!.ToString();
        SoftwareVersion = jNode[SuiteConstants.Software.Version]!.ToString();
    }

    public string BuildDate { get; set; }

    public string DownloadUrl { get; set; }

    public string SoftwareName { get; set; }

    public string SoftwareVersion { get; set; }

    public static IEnumerable<SoftwareVersionData> GetList(string jsonString)
    {
        IEnumerable<SoftwareVersionData> listResult = new List<SoftwareVersionData>();
        // Throws when the text is not a JSON array; an empty array gives an empty list.
        var jArray = JArray.Parse(jsonString);
        foreach (var item in jArray)
        {
            ((List<SoftwareVersionData>)listResult).Add(new SoftwareVersionData(item));
        }
        return listResult;
    }
}
