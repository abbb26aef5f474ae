-- Sample content of the bundled database src.sqlite, built from this script:
--   rm -f src.sqlite && sqlite3 src.sqlite < src.sql
-- The schema fits the queries in src/Data/Database.cs. Languages: 1 = Russian, 2 = English;
-- a row keeps its _id in both. Hidden columns (read into "...C" members that go through
-- Crypt.Decode) are declared but always left NULL; only plain columns carry values.

PRAGMA page_size = 1024;

CREATE TABLE slide_types (
    id_slidetypes INTEGER NOT NULL,
    lang_id INTEGER NOT NULL,
    strIcoName TEXT,
    PRIMARY KEY (id_slidetypes, lang_id));

CREATE TABLE directions (
    _id INTEGER NOT NULL,
    lang_id INTEGER NOT NULL,
    caption TEXT,           -- hidden
    rdescr TEXT,            -- hidden
    ramount TEXT,           -- hidden
    rcontinue TEXT,         -- hidden
    rfor TEXT,              -- hidden
    paid_free INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY (_id, lang_id));

CREATE TABLE slides (
    _id INTEGER NOT NULL,
    lang_id INTEGER NOT NULL,
    slidetype INTEGER NOT NULL,
    id_directions INTEGER,
    slidename TEXT,         -- hidden
    mainfoto TEXT,          -- hidden
    txtinfo TEXT,           -- hidden
    latitude TEXT,          -- hidden
    longitude TEXT,         -- hidden
    info_tel TEXT,          -- hidden
    info_www TEXT,          -- hidden
    info_open TEXT,         -- hidden
    info_price TEXT,        -- hidden
    info_reserv_www TEXT,   -- hidden
    info_reserv_type INTEGER NOT NULL DEFAULT 0,
    paid_free INTEGER NOT NULL DEFAULT 1,
    images_count INTEGER NOT NULL DEFAULT 0,
    so INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY (_id, lang_id));

CREATE TABLE images (
    _id INTEGER NOT NULL,
    lang_id INTEGER NOT NULL,
    _id_slides INTEGER NOT NULL,
    imgfile TEXT,           -- hidden
    caption TEXT,           -- hidden
    so INTEGER NOT NULL DEFAULT 0,
    PRIMARY KEY (_id, lang_id));

CREATE TABLE bookmark (
    _id INTEGER NOT NULL,
    id_type INTEGER NOT NULL,
    PRIMARY KEY (_id, id_type));

CREATE TABLE events (
    _id INTEGER NOT NULL,
    caption TEXT,           -- hidden
    descr TEXT,             -- hidden
    id_lang INTEGER NOT NULL,
    mainfoto TEXT,          -- hidden
    buy_url TEXT,           -- hidden
    id_type INTEGER NOT NULL DEFAULT 0,
    duration INTEGER NOT NULL DEFAULT 0,
    price TEXT,
    PRIMARY KEY (_id, id_lang));

CREATE TABLE events_dates (
    event_id INTEGER NOT NULL,
    id_slides INTEGER NOT NULL,
    date_start TEXT,        -- yyyy-MM-dd
    date_end TEXT,          -- yyyy-MM-dd, NULL for a single day
    time_start TEXT);       -- hidden

CREATE TABLE directions_steps (
    _id INTEGER NOT NULL,
    lang_id INTEGER NOT NULL,
    id_directions INTEGER NOT NULL,
    id_slide INTEGER NOT NULL DEFAULT 0,
    id_routeSegment INTEGER NOT NULL,
    routeSegmentStep INTEGER NOT NULL,
    start_location_lat TEXT, -- hidden
    start_location_lng TEXT, -- hidden
    end_location_lat TEXT,   -- hidden
    end_location_lng TEXT,   -- hidden
    distance TEXT,           -- hidden
    instructions TEXT,       -- hidden
    PRIMARY KEY (_id, lang_id));

-- Months, weekdays (1 = Mon) and hours as numbers; 9999 = unset end; 5.5 = mid-May.
CREATE TABLE guide_tech_schedule (
    _id INTEGER PRIMARY KEY,
    id_slide INTEGER NOT NULL,
    id_goods INTEGER NOT NULL,
    month_start REAL NOT NULL DEFAULT 9999,
    month_end REAL NOT NULL DEFAULT 9999,
    wd_start REAL NOT NULL DEFAULT 9999,
    wd_end REAL NOT NULL DEFAULT 9999,
    time_start REAL NOT NULL DEFAULT 9999,
    time_end REAL NOT NULL DEFAULT 9999,
    last_entry REAL NOT NULL DEFAULT 9999,
    month_off INTEGER NOT NULL DEFAULT 0,
    wd_off INTEGER NOT NULL DEFAULT 0,
    time_off INTEGER NOT NULL DEFAULT 0,
    buy_ticket INTEGER NOT NULL DEFAULT 0,
    phone_reservation INTEGER NOT NULL DEFAULT 0);

CREATE TABLE guide_tech_goods (
    id_goods INTEGER NOT NULL,
    id_lang INTEGER NOT NULL,
    code_string TEXT,       -- hidden
    PRIMARY KEY (id_goods, id_lang));

-- code: ISO 4217 number (978 = EUR); 9999 = unset end.
CREATE TABLE guide_tech_pricing (
    _id INTEGER PRIMARY KEY,
    id_slide INTEGER NOT NULL,
    id_goods INTEGER NOT NULL,
    code INTEGER NOT NULL,
    "from" REAL NOT NULL DEFAULT 9999,
    "to" REAL NOT NULL DEFAULT 9999);


INSERT INTO slide_types (id_slidetypes, lang_id, strIcoName) VALUES
    (1, 1, 'ic_museum'), (2, 1, 'ic_church'), (3, 1, 'ic_park'), (4, 1, 'ic_monument'),
    (1, 2, 'ic_museum'), (2, 2, 'ic_church'), (3, 2, 'ic_park'), (4, 2, 'ic_monument');

-- Route 1 is free, route 2 is paid.
INSERT INTO directions (_id, lang_id, paid_free) VALUES
    (1, 1, 1), (2, 1, 0),
    (1, 2, 1), (2, 2, 0);

-- Grid order (images_count DESC, so ASC): 103, 101, 105, 102, 104.
INSERT INTO slides (_id, lang_id, slidetype, id_directions, info_reserv_type, paid_free, images_count, so) VALUES
    (101, 1, 1, 1,    0, 1, 0, 1),
    (102, 1, 2, NULL, 0, 1, 0, 3),
    (103, 1, 1, 1,    3, 1, 3, 5),
    (104, 1, 3, 2,    0, 1, 0, 4),
    (105, 1, 4, 2,    2, 1, 0, 2),
    (101, 2, 1, 1,    0, 1, 0, 1),
    (102, 2, 2, NULL, 0, 1, 0, 3),
    (103, 2, 1, 1,    3, 1, 3, 5),
    (104, 2, 3, 2,    0, 1, 0, 4),
    (105, 2, 4, 2,    2, 1, 0, 2);

INSERT INTO images (_id, lang_id, _id_slides, so) VALUES
    (1, 1, 103, 1), (2, 1, 103, 2), (3, 1, 103, 3),
    (1, 2, 103, 1), (2, 2, 103, 2), (3, 2, 103, 3);

-- Events: 3 at 103, 2 at 102, 1 at 105; event 1 runs on two dates.
INSERT INTO events (_id, id_lang, id_type, duration, price) VALUES
    (1, 1, 1, 0, '15 €'), (2, 1, 2, 0, 'бесплатно'), (3, 1, 1, 0, 'от 10 €'),
    (4, 1, 3, 0, '20 €'), (5, 1, 2, 0, '8 €'),       (6, 1, 3, 0, '12 €'),
    (1, 2, 1, 0, '15 €'), (2, 2, 2, 0, 'free'),      (3, 2, 1, 0, 'from 10 €'),
    (4, 2, 3, 0, '20 €'), (5, 2, 2, 0, '8 €'),       (6, 2, 3, 0, '12 €');

INSERT INTO events_dates (event_id, id_slides, date_start, date_end) VALUES
    (1, 103, '2026-06-01', NULL),
    (1, 103, '2026-07-01', NULL),
    (2, 103, '2026-06-10', '2026-06-20'),
    (3, 103, '2026-08-15', NULL),
    (4, 102, '2026-05-20', NULL),
    (5, 102, '2026-09-05', '2026-09-07'),
    (6, 105, '2026-07-12', NULL);

-- Route 1: 101 -> 103 (4 steps); route 2: 104 -> 105 (3 steps). The first step names the
-- start place, the last step the end place.
INSERT INTO directions_steps (_id, lang_id, id_directions, id_slide, id_routeSegment, routeSegmentStep) VALUES
    (11, 1, 1, 101, 1, 1), (12, 1, 1, 0, 1, 2), (13, 1, 1, 0, 1, 3), (14, 1, 1, 103, 1, 4),
    (21, 1, 2, 104, 1, 1), (22, 1, 2, 0, 1, 2), (23, 1, 2, 105, 1, 3),
    (11, 2, 1, 101, 1, 1), (12, 2, 1, 0, 1, 2), (13, 2, 1, 0, 1, 3), (14, 2, 1, 103, 1, 4),
    (21, 2, 2, 104, 1, 1), (22, 2, 2, 0, 1, 2), (23, 2, 2, 105, 1, 3);

INSERT INTO guide_tech_goods (id_goods, id_lang) VALUES
    (1, 1), (2, 1),
    (1, 2), (2, 2);

INSERT INTO guide_tech_schedule (_id, id_slide, id_goods, month_start, month_end, wd_start, wd_end,
    time_start, time_end, last_entry, wd_off, time_off, buy_ticket) VALUES
    -- 103: May-Sep weekdays and weekends (open end), Oct-Apr daily
    (1, 103, 1, 5,    9,    1,    5,    9,  18,   17.5, 0, 0, 1),
    (2, 103, 1, 5,    9,    6,    7,    10, 9999, 9999, 0, 0, 1),
    (3, 103, 1, 10,   4,    9999, 9999, 10, 16,   15.5, 0, 0, 1),
    -- 101: mid-May to late-Sep, closed on Mondays
    (4, 101, 1, 5.5,  9.75, 2,    7,    10, 17.5, 17,   0, 0, 0),
    (5, 101, 1, 5.5,  9.75, 1,    1,    9999, 9999, 9999, 1, 0, 0),
    -- 105: all year, closed over lunch
    (6, 105, 2, 9999, 9999, 1,    7,    8,  20,   9999, 0, 0, 0),
    (7, 105, 2, 9999, 9999, 9999, 9999, 14, 15,   9999, 0, 1, 0);

INSERT INTO guide_tech_pricing (_id, id_slide, id_goods, code, "from", "to") VALUES
    (1, 103, 1, 978, 10, 9999),
    (2, 103, 2, 978, 0,  0),
    (3, 101, 1, 978, 8,  12);
