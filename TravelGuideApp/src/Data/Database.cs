/*
 * Wraps one SQLite database file, copied from an embedded assembly resource, for the app's places,
 * routes, events, schedules, prices and bookmarks. Init must run once before Instance is read. It
 * copies the file when it is missing or when the stored version is outdated, then opens a static
 * connection. Read methods send SQL whose column aliases match the result type's property names
 * and filter by App.Lang. Every query and command runs through MainQuery or MainExec on a
 * thread-pool task, locked on that one connection. UpdateContent instead runs on the caller's
 * thread and holds the same lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using SQLite;
using TravelGuideApp.Data;
using TravelGuideApp.Model;
using Event = TravelGuideApp.Model.Event;

namespace TravelGuideApp.Data
{
    public class Database
    {
        /// <summary>
        /// Throws until Init has created the instance.
        /// </summary>
        public static Database Instance
        {
            get => instance ?? throw new Exception("Database must be initialized first");
        }

        /// <summary>
        /// Only the first call has any effect; later calls are ignored, even with a different path.
        /// </summary>
        public static void Init(IPreferences pref, string databasePath)
        {
            if (instance == null)
                instance = new Database(pref, databasePath);
        }


        private static Database instance = null;
        static readonly string DB_NAME = "src.sqlite";
        /// <summary>
        /// Shared by every method, and also the lock object that serializes all access to the
        /// connection.
        /// </summary>
        static SQLiteConnection main;


        Database(IPreferences pref, string databasePath)
        {
            // The folder and file name are joined without a separator, so databasePath must
            // already end with one.
            var path = databasePath + DB_NAME;
            int dbVersion = pref.GetInt(App.PREF_DB_VERSION, 0);

            // A fresh install reads 0, which triggers a copy; a stored 3 against a current version
            // of 4 also triggers one.
            if (!File.Exists(path) || dbVersion < AppResources.MAIN_DB_VERSION)
            {
                // This replaces the whole file, including any bookmark rows saved in it.
                CopyDatabase(DB_NAME, path);
            }

            // Written even when nothing was copied, so a stored value higher than the current
            // version is lowered to it.
            pref.SetInt(App.PREF_DB_VERSION, AppResources.MAIN_DB_VERSION);

            //Create database connection
            main = new SQLiteConnection(path, SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
        }


        public async Task<List<Event>> GetEventsAsync()
        {
            // Only events with duration 0 in the current language, tied to a slide in that
            // language, are included. The GROUP BY keeps one row per event and date range, even
            // when several events_dates rows share those dates. IsBookmarkedC is null unless a
            // bookmark of the event type exists.
            string query =
                @"SELECT 
                e._id ID,
                e.caption TitleC,
                e.mainfoto ImageNameC,
                e.buy_url TicketsC,
                e.price Price,
                e.descr DescriptionC,
                bkm._id IsBookmarkedC,
                ed.date_start DateStartC,
                ed.date_end DateEndC,
                ed.time_start TimeC,
                s.slidename RelatedPlaceNameC, 
                s._id RelatedPlaceID
                FROM events_dates ed
                INNER JOIN events e ON e._id = ed.event_id AND e.id_lang = ? AND e.duration = 0 
                INNER JOIN slides s ON s._id = ed.id_slides AND s.lang_id = ?
                LEFT JOIN bookmark bkm ON bkm._id = e._id AND bkm.id_type = ?
                GROUP BY e._id, ed.date_start, ed.date_end
                ORDER BY ed.date_start ASC, ed.time_start ASC, ed.date_end ASC, e.caption ASC";
            // The three arguments fill the placeholders in order: language, language, then the
            // Event type value 1.
            return await MainQuery<Event>(query, App.Lang, App.Lang, (int)ContentType.Event);
        }


        public async Task<List<TravelGuideApp.Model.GalleryImage>> GetImagesAsync(int placeID)
        {
            string query =
                @"
                SELECT _id ID, imgfile ImageNameC, caption DescriptionC 
                FROM images 
                WHERE lang_id = ? AND _id_slides = ?
                ORDER BY so ASC";
            // Arguments follow the WHERE order: language first, then the place id matched against
            // _id_slides.
            return await MainQuery<TravelGuideApp.Model.GalleryImage>(query, App.Lang, placeID);
        }


        public async Task<List<TravelGuideApp.Model.Place>> GetPlacesAsync()
        {
            // The Place type (0) is written straight into the SQL, while the language is bound
            // twice. Places with no route still appear because a null directions.lang_id is
            // accepted. Places with the most images come first.
            string query =
                $@"
                SELECT S._id ID, slidename TitleC, S.mainfoto ImageNameC, txtinfo DescriptionC, 
                latitude LatC, longitude LonC, strIcoName Icon, directions._id RelatedRouteID, directions.caption RouteNameC, 
                info_tel PhoneC, info_www WebsiteC, BKM._id IsBookmarkedC, S.paid_free IsPaidFreeC, S.info_open InfoOpenC, 
                S.info_price InfoPriceC, S.info_reserv_www TicketsC, S.info_reserv_type ReservType, S.images_count ImagesCount 
                FROM slides S 
                INNER JOIN slide_types ON S.slidetype = slide_types.id_slidetypes 
                LEFT JOIN directions ON S.id_directions = directions._id 
                LEFT JOIN bookmark BKM ON BKM._id = S._id AND BKM.id_type = {(int)ContentType.Place} 
                WHERE S.lang_id = ? 
                AND (directions.lang_id = ? OR directions.lang_id is NULL) 
                AND S.lang_id = slide_types.lang_id 
                ORDER BY S.images_count DESC, S.so ASC";
            return await MainQuery<TravelGuideApp.Model.Place>(query, App.Lang, App.Lang);
        }


        public async Task<List<TravelGuideApp.Model.Route>> GetRoutesAsync()
        {
            // The cover image is taken from the route's slide with a non-null mainfoto; LIMIT 1
            // without ORDER BY takes whichever such slide SQLite returns first. Free and paid
            // ordering comes from paid_free DESC, then route id.
            string query =
                $@"
                SELECT R._id ID, R.caption TitleC, R.rdescr DescriptionC, R.ramount PriceC, 
                R.rcontinue TimeC, R.rfor RouteForC, BKM._id IsBookmarkedC, R.paid_free IsPaidFreeC, 
                S.mainfoto ImageNameC
                FROM directions R 
                LEFT JOIN bookmark BKM ON BKM._id = R._id AND BKM.id_type = {(int)ContentType.Route} 
                LEFT JOIN slides S ON S._id = (
                 SELECT S._id 
                 FROM slides S 
                 WHERE S.id_directions = R._id AND S.mainfoto IS NOT NULL 
                 LIMIT 1 
                ) AND S.lang_id = R.lang_id
                WHERE R.lang_id = ? 
                ORDER BY R.paid_free DESC, R._id ASC";
            return await MainQuery<TravelGuideApp.Model.Route>(query, App.Lang);
        }



        /// <summary>
        /// Returns the ordered steps, with the final step split so the route ends in its own point.
        /// An empty query result gives an empty list. End coordinates are not copied into any
        /// returned step.
        /// </summary>
        public async Task<List<TravelGuideApp.Model.RouteStep>> GetRouteStepsAsync(int id)
        {
            var result = new List<TravelGuideApp.Model.RouteStep>();

            string query =
                @"
                SELECT DS._id ID, start_location_lat LatC, start_location_lng LonC, end_location_lat LatEndC,
                end_location_lng LonEndC, distance DistanceC, instructions DirectionC,
                DS.id_slide RelatedPlaceID, id_routeSegment SegmentID, routeSegmentStep SegmentStepID
                FROM directions_steps DS
                WHERE DS.lang_id = ? AND DS.id_directions = ?
                ORDER BY id_routeSegment ASC, routeSegmentStep ASC";

            var steps = await MainQuery<TravelGuideApp.Model.RouteStep>(query, App.Lang, id);

            for (int i = 0; i < steps.Count; i++)
            {
                var step = steps[i];
                // Example: a last row with ID 40, segment 3, step 5 and place 12 becomes step 40
                // with place 0, followed by step 41 in segment 4, step 1.
                if (i == steps.Count - 1)
                {
                    var s1 = new TravelGuideApp.Model.RouteStep
                    {
                        ID = step.ID,
                        LatC = step.LatC,
                        LonC = step.LonC,
                        DistanceC = step.DistanceC,
                        DirectionC = step.DirectionC,
                        RelatedPlaceID = 0,
                        SegmentID = step.SegmentID,
                        SegmentStepID = step.SegmentStepID
                    };
                    result.Add(s1);

                    // This synthetic end point sits at the last step's end coordinates and carries
                    // its related place. It has no distance or direction text.
                    var s2 = new TravelGuideApp.Model.RouteStep
                    {
                        ID = step.ID + 1,
                        LatC = step.LatEndC,
                        LonC = step.LonEndC,
                        DistanceC = null,
                        DirectionC = null,
                        RelatedPlaceID = step.RelatedPlaceID,
                        SegmentID = step.SegmentID + 1,
                        SegmentStepID = 1
                    };
                    result.Add(s2);
                }
                else
                {
                    var s = new TravelGuideApp.Model.RouteStep
                    {
                        ID = step.ID,
                        LatC = step.LatC,
                        LonC = step.LonC,
                        DistanceC = step.DistanceC,
                        DirectionC = step.DirectionC,
                        RelatedPlaceID = step.RelatedPlaceID,
                        SegmentID = step.SegmentID,
                        SegmentStepID = step.SegmentStepID
                    };
                    result.Add(s);
                }
            }

            return result;
        }



        /// <summary>
        /// The LEFT JOIN keeps schedule rows that have no goods entry. The id is bound before the
        /// language to match the WHERE order.
        /// </summary>
        public async Task<List<TravelGuideApp.Model.Schedule>> GetScheduleAsync(int id)
        {
            return await MainQuery<TravelGuideApp.Model.Schedule>(
                "SELECT _id ID, id_slide SlideID, time_start TStart, time_end TEnd, wd_start WStart, wd_end WEnd, month_start MStart, month_end MEnd, last_entry LastEntry, S.id_goods GoodsID, buy_ticket IsBuyTicket, phone_reservation IsPhoneReserv, month_off MOff, wd_off WOff, time_off TOff, code_string Comment FROM guide_tech_schedule S LEFT JOIN guide_tech_goods G ON G.id_goods = S.id_goods WHERE id_slide = ? AND id_lang = ? ORDER BY month_off ASC, month_start ASC, wd_off ASC, wd_start ASC, time_off ASC, time_start ASC",
                id, App.Lang
            );
        }


        public async Task<List<TravelGuideApp.Model.PriceInterval>> GetPriceListAsync(int id)
        {
            // from and to are quoted because they are SQL keywords. The INNER JOIN drops prices
            // whose goods have no label in the current language.
            return await MainQuery<TravelGuideApp.Model.PriceInterval>(
                "SELECT P.code CurrencyCode, P.'from' A, P.'to' B, G.code_string LabelC FROM guide_tech_pricing P INNER JOIN guide_tech_goods G ON P.id_goods = G.id_goods WHERE P.id_slide = ? AND G.id_lang = ? ORDER BY code_string ASC",
                id, App.Lang
            );
        }


        /// <summary>
        /// Callers get no completion or success signal. MainExec catches and logs any failure
        /// itself.
        /// </summary>
        public async void AddBookmarkAsync(int id, int typeId)
        {
            // The values bind positionally, as id then type, to the bookmark table's column order.
            // OR IGNORE skips a row that would break a table constraint instead of failing.
            await MainExec("INSERT OR IGNORE INTO bookmark VALUES (?, ?)", id, typeId);
        }


        public async void RemoveBookmarkAsync(int id, int typeId)
        {
            await MainExec("DELETE FROM bookmark WHERE _id = ? AND id_type = ?", id, typeId);
        }


        /// <summary>
        /// Replaces all events and their dates with the update's contents in one transaction. Empty
        /// lists leave both tables empty and still return true.
        /// </summary>
        public bool UpdateContent(Update update)
        {
            var success = false;
            // Holding the lock for the whole transaction makes queries on other threads wait until
            // it commits or rolls back.
            lock (main)
            {
                try
                {
                    main.BeginTransaction();

                    //Početno brisanje prethodnog sadržaja
                    main.Execute("DELETE FROM events");
                    main.Execute("DELETE FROM events_dates");

                    //Unos podataka o aktivnim događajima
                    var q1 = "INSERT INTO events (_id, caption, descr, id_lang, mainfoto, buy_url, id_type, duration, price) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)";
                    var q2 = "INSERT INTO events_dates (event_id, id_slides, date_start, date_end, time_start) VALUES (?, ?, ?, ?, ?)";
                    foreach (var obj in update.Events)
                        main.Execute(q1, obj);
                    foreach (var obj in update.Dates)
                        main.Execute(q2, obj);

                    //Kraj transakcije
                    main.Commit();
                    success = true;
                }
                catch
                {
                    // Any exception undoes the deletes and inserts, so the previous events remain
                    // and false is returned.
                    main.Rollback();
                }
            }
            return success;
        }


        class Value { public int IntVal { get; set; } }


        /// <summary>
        /// sqlite-net's Query needs a parameterless constructor to build each row object, hence the
        /// new() constraint. Task.Run keeps the blocking call off the calling thread.
        /// </summary>
        async Task<List<T>> MainQuery<T>(string query, params object[] args) where T : new()
        {
            return await Task.Run(() =>
            {
                lock (main)
                    return main.Query<T>(query, args);
            });
        }

        /// <summary>
        /// Returns true once Execute completes. On an exception it writes the message to the
        /// console and returns false.
        /// </summary>
        async Task<bool> MainExec(string query, params object[] args)
        {
            return await Task.Run(() =>
            {
                var success = false;
                try
                {
                    lock (main)
                        main.Execute(query, args);
                    success = true;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    success = false;
                }
                return success;
            });
        }


        //Copy database from app assets to local file system
        void CopyDatabase(string src, string dst)
        {
            // With src set to DB_NAME, this resolves to TravelGuideApp.Assets.src.sqlite. It must
            // match the embedded resource name exactly, or no stream is returned.
            var resource = "TravelGuideApp.Assets." + src;

            // File.Create truncates any existing file at dst before the resource is copied in.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource))
            using (var fs = File.Create(dst))
                stream.CopyTo(fs);
        }
    }
}
