/*
 * Reads a text file of cubic Bézier segments and exposes them in BezierPoints as groups of four
 * Vector3 control points. ReadFromFileToFloatList parses each line into four points, and the
 * constructor regroups the flat list in fours. When the file is missing or holds no valid line,
 * BezierPoints stays null, which CreatePathAnimation checks before building a path.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using UnityEngine;
using PathCreation;
using PathCreation.FollowPath;

public class BezierReader
{
    private List<float> pointlist;
    private List<Vector3> vectorlist;
    private List<Vector3[]> bezierlist;

    public List<Vector3[]> BezierPoints { get; set; }

    public BezierReader(string file)
    {
        var BezierPoint = ReadFromFileToFloatList(file);

        Debug.Log("LEN " + BezierPoint.Count.ToString());

        if (BezierPoint.Count > 0)
        {
            bezierlist = new List<Vector3[]>();
            // Stepping by 4 stays in bounds because the parser adds points only in whole sets of
            // four; for example, 8 points give two segments.
            for (int i = 0; i < BezierPoint.Count; i += 4)
            {
                bezierlist.Add(new Vector3[] { BezierPoint[i], BezierPoint[i + 1], BezierPoint[i + 2], BezierPoint[i + 3] });
            }
        }
        BezierPoints = bezierlist;
    }

    private List<Vector3> ReadFromFileToFloatList(string file)
    {
        /*
         * Format: 
         * X0 Y0 Z0 X1 Y1 Z1 X2 Y2 Z2 X3 Y3 Z3
         */
        vectorlist = new List<Vector3>();

        // A null path or a missing file returns an empty list instead of throwing.
        if (file != null && File.Exists(file))
        {
            string line;
            int lineCount = 0;
            float value;
            CultureInfo provider = new CultureInfo("en-US");

            using (StreamReader theReader = new StreamReader(file))
            while ((line = theReader.ReadLine()) != null)
            {
                if (line.Length > 0)
                {
                    pointlist = new List<float>();
                    string[] linedata = line.Split(' ');
                    lineCount++;
                    if (linedata.Count() >= 1)
                    {
                        //convert to float
                        int dataCount = 0;

                        foreach (string dataset in linedata)
                        {
                            // "--" ends the line's numbers, so anything after it is ignored and
                            // not counted.
                            if (dataset == "--")
                                break;
                            value = 0;
                            // A token that does not parse leaves value at 0 and still counts
                            // toward the twelve; the en-US culture makes '.' the decimal
                            // separator.
                            Single.TryParse(dataset, NumberStyles.Float, provider, out value);

                            //convert mm into meter
                            value = value * 0.001f;

                            pointlist.Add(value);
                            dataCount++;
                        }

                        // Only lines with exactly twelve numbers are kept, and the file's X Y Z
                        // order is stored as (X, Z, Y), so the file's third axis becomes Unity's
                        // vertical. For example, "1000 2000 3000 ..." yields a first point of (1,
                        // 3, 2) in metres.
                        if (dataCount == 12)
                        {
                            vectorlist.Add(new Vector3(pointlist[0], pointlist[2], pointlist[1]));
                            vectorlist.Add(new Vector3(pointlist[3], pointlist[5], pointlist[4]));
                            vectorlist.Add(new Vector3(pointlist[6], pointlist[8], pointlist[7]));
                            vectorlist.Add(new Vector3(pointlist[9], pointlist[11], pointlist[10]));
                            Debug.Log(string.Format("Float (Vector3): {0}, {1}, {2}", pointlist[0], pointlist[2], pointlist[1]));
                            Debug.Log(string.Format("Float (Vector3): {0}, {1}, {2}", pointlist[3], pointlist[5], pointlist[4]));
                            Debug.Log(string.Format("Float (Vector3): {0}, {1}, {2}", pointlist[6], pointlist[8], pointlist[7]));
                            Debug.Log(string.Format("Float (Vector3): {0}, {1}, {2}", pointlist[9], pointlist[11], pointlist[10]));
                        }
                        else {
                            Debug.Log("Invalid Data Line in file " + file +", line " + lineCount.ToString());
                        }
                    }
                }
            }
        }
        return vectorlist;
    }
}
