using System.Collections.Generic;
using System.Linq;

namespace HotelService.Data
{
    /// <summary>
    /// Every action creates its own repository, so the hotels are held once for the whole service.
    /// </summary>
    public class HotelRepository
    {
        private static readonly List<Hotel> hotels = new List<Hotel>
        {
            new Hotel { HotelId = 1, Bezeichnung = "Hotel Adler", Sterne = 4 },
            new Hotel { HotelId = 2, Bezeichnung = "Hotel Seeblick", Sterne = 3 },
            new Hotel { HotelId = 3, Bezeichnung = "Grandhotel Kaiserhof", Sterne = 5 },
            new Hotel { HotelId = 4, Bezeichnung = "Pension Sonnenschein", Sterne = 2 }
        };

        public Hotel FindById(int id)
        {
            lock (hotels)
            {
                return hotels.FirstOrDefault(h => h.HotelId == id);
            }
        }

        public List<Hotel> FindBySterne(int minSterne)
        {
            lock (hotels)
            {
                return hotels.Where(h => h.Sterne >= minSterne).ToList();
            }
        }

        public IQueryable<Hotel> FindAll()
        {
            lock (hotels)
            {
                return hotels.ToList().AsQueryable();
            }
        }

        public void Create(Hotel hotel)
        {
            lock (hotels)
            {
                hotel.HotelId = hotels.Select(h => h.HotelId ?? 0).DefaultIfEmpty().Max() + 1;
                hotels.Add(hotel);
            }
        }

        public void CreateOrUpdate(Hotel hotel)
        {
            lock (hotels)
            {
                hotels.RemoveAll(h => h.HotelId == hotel.HotelId);
                hotels.Add(hotel);
            }
        }

        public void Delete(int id)
        {
            lock (hotels)
            {
                hotels.RemoveAll(h => h.HotelId == id);
            }
        }
    }
}
