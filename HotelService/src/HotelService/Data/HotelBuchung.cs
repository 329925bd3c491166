/*
 * Plain booking record holding Vorname, Nachname and a Version, tied to a hotel through HotelId.
 */
using System;

namespace HotelService.Data
{
    public class HotelBuchung
    {
        public int? HotelBuchungId { get; set; }
        public int HotelId { get; set; }
        public string Vorname { get; set; }
        public string Nachname { get; set; }
        public int Version { get; set; }
    }
}
