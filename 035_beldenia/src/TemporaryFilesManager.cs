using System.IO;
using System;
using System.Linq;
using UnityEngine;

public static class TemporaryFilesManager
{
    public const string SEARCH_PATTERN_DEFAULT = "*";
    public const int EXPIRATION_DAYS_DEFAULT = 30;
    public const SearchOption SEARCH_OPTIONS_DEFAULT = SearchOption.TopDirectoryOnly;
    public const DirectoryRemoveOption DIRECTORY_REMOVE_OPTION_DEFAULT = DirectoryRemoveOption.TopLevel;

    public enum DirectoryRemoveOption
    {
        None,
        TopLevel,
        Recursive
    }

    [Serializable]
    public struct TemporaryFilePattern
    {
        [Tooltip("This parameter can contain a combination of valid literal path and wildcard (* and ?) characters, but it doesn't support regular expressions.")]
        public string searchPattern;

        [Tooltip("Specifies whether the search operation should include all subdirectories or only the current directory.")]
        public SearchOption searchOption;

        [Range(0, 90)]
        [Tooltip("Number of days the files expire.")]
        public int expirationDays;
	}


    public static void RemoveFiles(TemporaryFilePattern filePattern, DirectoryRemoveOption directoryRemoveOption = DirectoryRemoveOption.TopLevel)
    {
        RemoveFiles_Internal(filePattern.searchPattern, filePattern.searchOption, filePattern.expirationDays);
        RemoveEmptyDirectories(directoryRemoveOption);
    }

    public static void RemoveFiles(TemporaryFilePattern[] temporaryFilePatterns, DirectoryRemoveOption directoryRemoveOption = DirectoryRemoveOption.TopLevel)
    {
        foreach (var temporaryFilePattern in temporaryFilePatterns) {
            RemoveFiles(temporaryFilePattern, DirectoryRemoveOption.None);
        }

        RemoveEmptyDirectories(directoryRemoveOption);
    }

    public static void RemoveFiles(string searchPattern = SEARCH_PATTERN_DEFAULT, SearchOption searchOption = SEARCH_OPTIONS_DEFAULT,
        int expirationDays = EXPIRATION_DAYS_DEFAULT, DirectoryRemoveOption directoryRemoveOption = DIRECTORY_REMOVE_OPTION_DEFAULT)
    {
        RemoveFiles_Internal(searchPattern, searchOption, expirationDays);
        RemoveEmptyDirectories(directoryRemoveOption);
    }

    public static void RemoveEmptyDirectories(DirectoryRemoveOption directoryRemoveOption)
    {
        if (directoryRemoveOption == DirectoryRemoveOption.TopLevel || directoryRemoveOption == DirectoryRemoveOption.Recursive)
        {
            var recursive = directoryRemoveOption == DirectoryRemoveOption.Recursive;
            RemoveEmptyDirectories_Internal(Application.temporaryCachePath, recursive);
        }
	}

    private static void RemoveFiles_Internal(string searchPattern, SearchOption searchOption, int expirationDays)
    {
        var now = DateTime.Now;
		var dirInfo = new DirectoryInfo(Application.temporaryCachePath);

		if (String.IsNullOrEmpty(searchPattern))
		{
			return;
		}
		
		try
		{
			var files = dirInfo.GetFiles(searchPattern, searchOption);
			foreach (FileInfo file in files)
			{
                if (now > file.CreationTime.AddDays(expirationDays))
                { 
                    File.Delete(file.FullName);
#if UNITY_EDITOR
                    Debug.Log("File removed: " + file);
#endif
				}
			}
		}
		catch (DirectoryNotFoundException)
		{
			Debug.Log($"Directory not found: {dirInfo}");
		}
    }

    private static void RemoveEmptyDirectories_Internal(string dir, bool recursive = true)
    {
        if (String.IsNullOrEmpty(dir))
        {
            return;
        }

        if (recursive)
        {
            var directories = Directory.EnumerateDirectories(dir);
            foreach (var d in directories)
            {
                RemoveEmptyDirectories_Internal(d, recursive);
            }

            var isEmpty = !Directory.GetFileSystemEntries(dir).Any();
            if (isEmpty && dir != Application.temporaryCachePath)
            {
                Directory.Delete(dir);
#if UNITY_EDITOR
                Debug.Log("Directory removed: " + dir);
#endif
            }
        }
        else
        {
            var subDirectories = Directory.EnumerateDirectories(dir);
            foreach (var sd in subDirectories)
            {
                var isEmpty = !Directory.GetFileSystemEntries(sd).Any();
                if (isEmpty)
                {
                    Directory.Delete(sd);
#if UNITY_EDITOR
                    Debug.Log("Directory removed: " + sd);
#endif
                }
            }
        }
    }
}
