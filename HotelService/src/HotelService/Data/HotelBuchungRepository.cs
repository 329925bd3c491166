using System.Collections.Generic;
using System.Linq;

namespace HotelService.Data
{
    /// <summary>
    /// Every action creates its own repository, so the bookings are held once for the whole service.
    /// </summary>
    public class HotelBuchungRepository
    {
        private static readonly List<HotelBuchung> buchungen = new List<HotelBuchung>();

        public void Create(HotelBuchung buchung)
        {
            lock (buchungen)
            {
                buchung.HotelBuchungId = buchungen.Count + 1;
                buchungen.Add(buchung);
            }
        }

        public List<HotelBuchung> FindByHotel(int hotelId)
        {
            lock (buchungen)
            {
                return buchungen.Where(b => b.HotelId == hotelId).ToList();
            }
        }
    }
}
