/*
 * Loads a content browser data mapper from FenleRoRinRinDataMapper.dll through MEF and maps the
 * media and layout files named on the command line. It prints the collection, the layout and every
 * item as an indented tree. It then acts as an authoring host: it adds an empty item, lets
 * EAPropertiesParser persist the [Facet] properties of a Note into it, and prints that item.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using FenleRo.Rin.ContentBrowserDataModel;
using FenleRo.Rin.RinDataMapper;
using FenleRo.Rin.RinPlayerContracts;

namespace Player
{
    /// <summary>
    /// `wxml MEDIA LAYOUT [TITLE [YEAR [AUTHOR]]]`: finds the data mapper through MEF, prints what it
    /// maps, then adds a note of its own as an authoring host would and prints that item too.
    /// </summary>
    public static class WxmlMode
    {
        private const string MapperAssembly = "FenleRoRinRinDataMapper.dll";
        private const string MapperId = "FenleRo.Rin.RinDataMapper.WxmlDataMapper";

        public static int Run(string[] args)
        {
            // args[0] is "wxml", and MEDIA and LAYOUT are args[1] and args[2]. The optional note
            // fields follow in order, so YEAR needs a TITLE before it.
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: Player wxml MEDIA LAYOUT [TITLE [YEAR [AUTHOR]]]");
                return 2;
            }

            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, MapperAssembly);
            using (var catalog = new AssemblyCatalog(path))
            using (var container = new CompositionContainer(catalog))
            {
                // Both a missing export and an export of another factory type leave factory null,
                // and the run ends with exit code 1.
                var factory = container.GetExportedValues<IFactory>().FirstOrDefault(f => f.Id == MapperId) as IRinDataMapperFactory;
                if (factory == null)
                {
                    Console.Error.WriteLine("no data mapper " + MapperId + " in " + path);
                    return 1;
                }

                IRinDataSource data = factory.CreateInstance(args[1], args[2]).GetDataSource();
                Print("collection", data.CollectionData);
                Print("layout", data.LayoutData);
                foreach (var item in data.ItemData)
                    Print("item " + item.Key, item.Value.DictionaryValue);

                // Year is parsed in the current culture and defaults to the current year; a
                // missing AUTHOR leaves Author null.
                var note = new Note
                {
                    Title = args.Length > 3 ? args[3] : "Untitled note",
                    Year = args.Length > 4 ? int.Parse(args[4]) : DateTime.Now.Year,
                    Author = args.Length > 5 ? args[5] : null,
                };
                // The data source must be writable for this cast to succeed. The id that
                // AddNewItem returns is stored on the note and then used to find the persisted
                // item.
                note.Id = ((IWritableRinDataSource)data).AddNewItem(new ESDataDictionary());
                EAPropertiesParser.PersistAttributes(note, data);
                Print("added item " + note.Id, data.ItemData[note.Id].DictionaryValue);
            }
            return 0;
        }

        private static void Print(string label, ESDataDictionary dictionary)
        {
            Console.WriteLine(label + ":");
            foreach (var entry in dictionary)
                Print("  " + entry.Key + ": ", entry.Value, "    ");
        }

        /// <summary>A wrapped facet prints as "value (media type)"; dictionaries and lists nest.</summary>
        private static void Print(string prefix, ESDataObject value, string indent)
        {
            ESDataDictionary dictionary;
            ESDataList list;
            if (value.TryGetDictionaryValue(out dictionary))
            {
                // A dictionary holding both a facet value and a facet type prints on one line,
                // e.g. "  Title: Sunset (String)". Any other dictionary prints its key line, then
                // its entries one level deeper.
                if (dictionary.ContainsKey(WxmlTagNames.S_FACET_VALUE) && dictionary.ContainsKey(WxmlTagNames.S_FACET_TYPE))
                {
                    Console.WriteLine(prefix + dictionary[WxmlTagNames.S_FACET_VALUE].Value + " (" +
                        dictionary[WxmlTagNames.S_FACET_TYPE].Value + ")");
                    return;
                }
                // TrimEnd drops the trailing space of "key: ", so a nested value's header reads
                // "key:".
                Console.WriteLine(prefix.TrimEnd());
                foreach (var entry in dictionary)
                    Print(indent + entry.Key + ": ", entry.Value, indent + "  ");
            }
            else if (value.TryGetListValue(out list))
            {
                Console.WriteLine(prefix.TrimEnd());
                // Each list element prints after "- " at the deeper indent.
                foreach (ESDataObject element in list)
                    Print(indent + "- ", element, indent + "  ");
            }
            else
            {
                Console.WriteLine(prefix + value.Value);
            }
        }
    }

    /// <summary>The host's own artifact: its [Facet] properties are persisted into its item.</summary>
    public class Note : IEmbeddedArtifact
    {
        public string Id { get; set; }

        /// <summary>Name and media type fall back to "Title" and "String".</summary>
        [Facet]
        public string Title { get; set; }

        [Facet(Name = "Taken")]
        public int Year { get; set; }

        /// <summary>Left out of the item when empty.</summary>
        [Facet(ValueType = "Person", IsNonNullable = true)]
        public string Author { get; set; }
    }
}
