/*
 * Reads and writes hotel sequences as comma-separated lines for text/csv, one hotel per line in
 * the order HotelId, Bezeichnung, Sterne. The formatter is only chosen for types assignable to
 * IEnumerable<Hotel>. ReadFromStream returns a List<Hotel>, and WriteToStream emits the same
 * layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using HotelService.Data;

namespace HotelService.Formatter
{
    public class FlatFileFormatter : BufferedMediaTypeFormatter
    {
        public FlatFileFormatter()
        {
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("text/csv"));
        }

        public override bool CanReadType(Type type)
        {
            return typeof(IEnumerable<Hotel>).IsAssignableFrom(type);
        }
        public override bool CanWriteType(Type type)
        {
            return typeof(IEnumerable<Hotel>).IsAssignableFrom(type);
        }

        public override object ReadFromStream(Type type,
            Stream readStream,
            HttpContent content, IFormatterLogger formatterLogger)
        {
            List<Hotel> hotels = new List<Hotel>();
            StreamReader reader
                = new StreamReader(readStream);
            string text;
            // Blank or whitespace-only lines are skipped, so a trailing newline adds no empty
            // hotel; for example, "3,Alpha,4" becomes HotelId 3, Bezeichnung Alpha and Sterne 4.
            while ((text = reader.ReadLine()) != null)
            {
                if (text.Trim() == "")
                    continue;
                var splits = text.Split(',');
                hotels.Add(new Hotel()
                {
                    HotelId = Convert.ToInt32(splits[0]),
                    Bezeichnung = splits[1],
                    Sterne = Convert.ToInt32(splits[2])
                });
            }
            return hotels;
        }
        public override void WriteToStream(Type type, object value,
            Stream writeStream,
            HttpContent content)
        {
            IEnumerable<Hotel> hotels = (IEnumerable<Hotel>)value;
            // A null value writes nothing, which leaves an empty body.
            if (hotels == null)
                return;
            StreamWriter writer
                = new StreamWriter(writeStream);
            foreach (var hotel in hotels)
            {
                writer.WriteLine(hotel.HotelId + "," + hotel.Bezeichnung + "," + hotel.Sterne);
            }
            // Flush pushes the buffered text into the stream, and because the writer is not
            // disposed, the stream is left open.
            writer.Flush();
        }
    }
}
