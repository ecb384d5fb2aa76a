/*
 * Builds krpano panorama tours beside a project file: tour.html and tour.xml live in a krpano
 * folder next to the project. CopyKrpanoFiles copies the viewer files that ship in a krpano folder
 * beside this assembly. CubicPanoCustom rewrites the tour's scenes, saves tour.xml, and then asks
 * the Indexer to render the cube images those scenes point to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Jaltazo.Krpano
{
    public static class Engine
    {
        public static string GetHtmlPath(string project) =>
            Path.Combine(Path.GetDirectoryName(project)!, "krpano", "tour.html");

        public static void CopyKrpanoFiles(string krpanoDir)
        {
            Directory.CreateDirectory(krpanoDir);
            foreach (var file in Directory.GetFiles(Path.Combine(Path.GetDirectoryName(typeof(Engine).Assembly.Location)!, "krpano")))
            {
                // Files that already exist in the target folder are overwritten.
                File.Copy(file, Path.Combine(krpanoDir, Path.GetFileName(file)), true);
            }
        }

        public static void CubicPanoCustom(string project, string name, List<(double, double, double)> scenes, double radius, bool shown, bool colorFromFaces, string title)
        {
            var folder = Path.GetDirectoryName(GetHtmlPath(project))!;
            var tour = Path.Combine(folder, "tour.xml");
            var root = File.Exists(tour) ? XElement.Load(tour) : new XElement("krpano");
            // Invariant formatting keeps a dot decimal separator in every culture, and the bool is
            // written as True or False.
            var arguments = FormattableString.Invariant($"\"{Path.Combine(folder, "panos")}\" {radius} {colorFromFaces}");
            for (var i = 1; i <= scenes.Count; i++)
            {
                var scene = $"{name}_{i}";
                // Scenes are numbered from 1. A scene with the same name is removed first, so a
                // rerun replaces it instead of duplicating it, but the new element goes to the end
                // of the list.
                root.Elements("scene").Where(e => (string)e.Attribute("name") == scene).Remove();
                root.Add(new XElement("scene",
                    new XAttribute("name", scene),
                    new XAttribute("title", title.Length > 0 ? title : scene),
                    shown ? null : new XAttribute("visible", false),
                    new XElement("image", new XElement("cube", new XAttribute("url", $"panos/{scene}_%s.jpg")))));
                var (x, y, z) = scenes[i - 1];
                // Each scene appends its name and position. For name "s" and the single scene
                // (1,2,3), the arguments end with " 10 False s_1 1 2 3".
                arguments += FormattableString.Invariant($" {scene} {x} {y} {z}");
            }
            Directory.CreateDirectory(folder);
            root.Save(tour);
            // The Indexer starts only after tour.xml is saved. LaunchIndexer puts the quoted
            // project path in front of these arguments.
            Jaltazo.Common.Indexer.Helpers.LaunchIndexer(project, arguments);
        }
    }
}
