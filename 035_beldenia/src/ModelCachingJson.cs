/*
 * Serializable record of a model file name, its checksum and a path.
 */
using System;

[Serializable]
public class ModelCachingJson
{
    public string FBXFileName;
    public string Checksum;
    public string awsPath;
}
