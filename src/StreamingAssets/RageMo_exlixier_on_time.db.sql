-- The game's database as a script: schema and first-run rows for the file GameData.DATABASE_NAME.
-- SqliteDatabase runs it once, when the database file is missing from Application.persistentDataPath.
-- Booleans are the text True/False; column names are exactly those the code reads.
PRAGMA foreign_keys = OFF;
BEGIN TRANSACTION;

DROP TABLE IF EXISTS GameSettings;
DROP TABLE IF EXISTS Player;
DROP TABLE IF EXISTS Weapons;
DROP TABLE IF EXISTS Unlocked_Weapon;
DROP TABLE IF EXISTS Enemy;
DROP TABLE IF EXISTS Node;
DROP TABLE IF EXISTS LevelData;
DROP TABLE IF EXISTS BonusData;
DROP TABLE IF EXISTS Objectives;
DROP TABLE IF EXISTS InAppPurchase;
DROP TABLE IF EXISTS Npc;
DROP TABLE IF EXISTS Tutorial;

-- GameSettings: exactly one row (its UPDATEs have no WHERE).
CREATE TABLE GameSettings (
    id                     INTEGER PRIMARY KEY CHECK (id = 1), -- synthetic, not read
    userLevel              INTEGER NOT NULL,   -- highest unlocked node id
    music                  TEXT    NOT NULL,   -- 'True'/'False'
    sfx                    TEXT    NOT NULL,   -- 'True'/'False'
    ad_choice              TEXT    NOT NULL,   -- 'True'/'False'
    code_shared            TEXT    NOT NULL,   -- 'True'/'False'
    betaAccepted           TEXT    NOT NULL,   -- 'True'/'False'
    vibrates               TEXT    NOT NULL,   -- 'True'/'False'
    coins                  INTEGER NOT NULL,
    potions                INTEGER NOT NULL,
    multikill              INTEGER NOT NULL,   -- coins per multikill
    replay_coins_divider   INTEGER NOT NULL,   -- divisor, never 0
    bonus_unlocks_at_level INTEGER NOT NULL,
    elixir_fill_time       INTEGER NOT NULL    -- cap of an NPC card's fill
);
INSERT INTO GameSettings (id, userLevel, music, sfx, ad_choice, code_shared, betaAccepted, vibrates,
                          coins, potions, multikill, replay_coins_divider, bonus_unlocks_at_level, elixir_fill_time)
VALUES (1, 1, 'True', 'True', 'True', 'False', 'False', 'True', 1000, 5, 50, 5, 2, 10);

-- Player: exactly one row (its UPDATEs have no WHERE).
CREATE TABLE Player (
    id                 INTEGER PRIMARY KEY CHECK (id = 1), -- synthetic, not read
    name               TEXT    NOT NULL,
    description        TEXT    NOT NULL,
    total_health       INTEGER NOT NULL,
    current_weapon     TEXT    NOT NULL,  -- must name a Weapons row
    primary_weapon_1   TEXT,              -- weapon name; NULL = empty slot
    primary_weapon_2   TEXT,
    secondary_weapon_1 TEXT,
    secondary_weapon_2 TEXT,
    secondary_weapon_3 TEXT
);
INSERT INTO Player VALUES (1, 'Hero', 'Player character', 100, 'Shotgun', 'Shotgun', NULL, 'Moltov', NULL, NULL);

-- Weapons: id 1 has the clip extra, id 4 has slow_damage.
CREATE TABLE Weapons (
    id              INTEGER PRIMARY KEY,  -- = give-away id 1..7
    name            TEXT    NOT NULL UNIQUE,
    "primary"       TEXT    NOT NULL,     -- bool.Parse: 'True'/'False'
    subTitle        TEXT    NOT NULL,
    description     TEXT    NOT NULL,
    counts          INTEGER NOT NULL,     -- ammo / items owned
    currentLevel    INTEGER NOT NULL,     -- 0..6
    damage_level_0  REAL NOT NULL, damage_level_1 REAL NOT NULL, damage_level_2 REAL NOT NULL,
    damage_level_3  REAL NOT NULL, damage_level_4 REAL NOT NULL, damage_level_5 REAL NOT NULL,
    damage_level_6  REAL NOT NULL,
    upgrade_level_1 INTEGER NOT NULL, upgrade_level_2 INTEGER NOT NULL, upgrade_level_3 INTEGER NOT NULL,
    upgrade_level_4 INTEGER NOT NULL, upgrade_level_5 INTEGER NOT NULL,
    upgrade_level_6 INTEGER NOT NULL,     -- coins to reach level n
    spawn_time      REAL    NOT NULL,
    cost_per_weapon TEXT    NOT NULL,     -- JSON by level, or ''
    max_weapon      INTEGER NOT NULL,     -- cap on counts
    buy_multiplier  INTEGER NOT NULL,     -- units per ammo purchase
    has_quiver      TEXT    NOT NULL,     -- 'True'/'False'
    quiver_max      INTEGER NOT NULL,     -- clip size
    buy_cost        INTEGER NOT NULL,     -- unlock price in the shop
    extra           TEXT    NOT NULL      -- JSON object, '{}' when empty
);
INSERT INTO Weapons VALUES
 (1,'Shotgun','True','Shotgun','Five pellets per shot. Never runs out, only the clip grows.',
  999,0, 4,5,6,7,8,9,10, 300,600,1000,1500,2200,3000, 0,'',999,0,'True',5,0,
  '{"secondary_weapon":{"current_level":0,"prices":"500,1000,2000","data":{"0":0,"1":2,"2":4,"3":6}}}'),
 (2,'Mp5','True','Sub machine gun','Two quick bullets per tap.',
  0,0, 6,7,8,9,10,11,12, 400,800,1200,1800,2500,3200, 0,'{"0":5,"1":5,"2":6,"3":6,"4":7,"5":7,"6":8}',600,60,'True',30,2000,'{}'),
 (3,'M29','True','Magnum revolver','Heavy single shots.',
  0,0, 15,17,19,21,23,25,27, 400,800,1200,1800,2500,3200, 0,'{"0":10,"1":10,"2":12,"3":12,"4":14,"5":14,"6":16}',120,12,'True',6,1500,'{}'),
 (4,'Moltov','False','Molotov cocktail','Sets every enemy within reach on fire.',
  3,0, 30,36,42,48,54,60,66, 300,600,900,1300,1800,2400, 0,'{"0":100,"1":100,"2":110,"3":120,"4":130,"5":140,"6":150}',30,3,'False',0,500,
  '{"slow_damage":{"steps":6,"total_time":3}}'),
 (5,'Kamikaze Bee','False','Kamikaze bee','Dives and blasts everything in its radius.',
  0,0, 40,45,50,55,60,65,70, 400,700,1000,1400,1900,2500, 0,'{"0":150,"1":150,"2":160,"3":170,"4":180,"5":190,"6":200}',30,3,'False',0,1000,
  '{"radius":{"0":2.0,"1":2.2,"2":2.4,"3":2.6,"4":2.8,"5":3.0,"6":3.2}}'),
 (6,'Penguin','False','Sliding penguin','Freezes the field; its damage value is its walk speed.',
  0,0, 3,3.25,3.5,3.75,4,4.25,4.5, 500,800,1100,1500,2000,2600, 0,'{"0":200,"1":200,"2":210,"3":220,"4":230,"5":240,"6":250}',20,2,'False',0,1200,'{}'),
 (7,'Handgun','True','Handgun','Reliable pistol.',
  0,0, 8,9,10,11,12,13,14, 300,600,900,1300,1800,2400, 0,'{"0":4,"1":4,"2":5,"3":5,"4":6,"5":6,"6":7}',240,24,'True',12,800,'{}');

-- Unlocked_Weapon: Shotgun first (row order matters).
CREATE TABLE Unlocked_Weapon (
    id   INTEGER PRIMARY KEY,   -- weapon id
    name TEXT    NOT NULL       -- weapon name; the only column read
);
INSERT INTO Unlocked_Weapon VALUES (1,'Shotgun'), (4,'Moltov');

-- Enemy: Name = child GameObject name under the EnemyManager.
CREATE TABLE Enemy (
    id             INTEGER PRIMARY KEY,  -- used in LevelData tokens; not 0; 8 = boss
    Name           TEXT    NOT NULL UNIQUE,
    Health         REAL    NOT NULL,
    CanFly         TEXT    NOT NULL,     -- 'True'/'False'
    Speed          REAL    NOT NULL,     -- units/s
    Interval       REAL    NOT NULL,     -- s between shots
    Damage         INTEGER NOT NULL,     -- int.Parse: whole numbers only
    StopAt         REAL    NOT NULL,     -- x where FloatingBoss stops
    CanShoot       TEXT    NOT NULL,     -- 'True'/'False'
    coins          INTEGER NOT NULL,     -- coins per kill
    elixier_points INTEGER NOT NULL      -- NPC card fill per kill
);
INSERT INTO Enemy VALUES
 (1,'Minion',             20,'False',0.8,0,  5,0,  'False', 10, 1), -- MinionCharacter
 (2,'DrillerCar',         40,'False',0.6,0,  8,0,  'False', 15, 2), -- DrillerCarCharacter
 (3,'DrillerCarShielded', 60,'False',0.5,0, 10,0,  'False', 25, 3), -- DrillerCarShieldedCharacter
 (4,'Gunner',             30,'False',0.7,3,  6,0,  'True',  20, 2), -- Gunner
 (5,'FlyChar',            25,'True', 1.0,2.5,4,0,  'True',  20, 2), -- FlyChar
 (6,'FlyBomb',            15,'True', 1.2,0, 15,0,  'False', 15, 2), -- FlyBombCharacter
 (7,'LarvaRider',         50,'False',0.7,0,  8,0,  'False', 25, 3), -- LarvaRiderCharacter
 (8,'FloatingBoss',      400,'False',0.4,0, 20,4.0,'False',200,10); -- FloatingBoss

-- Node: ids 1..n without gaps, at least one row per NodeUI.
CREATE TABLE Node (
    id               INTEGER PRIMARY KEY,
    locked           TEXT    NOT NULL,     -- 'True'/'False'
    playCount        INTEGER NOT NULL,
    starRating       INTEGER NOT NULL,     -- 0..3
    cleared          TEXT    NOT NULL,     -- 'True'/'False'
    health_on_replay INTEGER NOT NULL,     -- Health give-away size on replay
    title            TEXT    NOT NULL,     -- 'Title_Description', exactly one '_'
    bonus            TEXT    NOT NULL,     -- JSON thresholds high to low, or ''
    icon             TEXT    NOT NULL      -- up to 3 state names, comma separated
);
INSERT INTO Node VALUES
 (1,'False',0,0,'False',40,'Level 1_First wave',
  '{"data":{"70":{"min":100,"max":150},"40":{"min":50,"max":100},"0":{"min":20,"max":50}}}','Shotgun'),
 (2,'True', 0,0,'False',40,'Level 2_Second wave',
  '{"data":{"70":{"min":150,"max":200},"40":{"min":80,"max":150},"0":{"min":30,"max":80}}}','Kamikaze Bee'),
 (3,'True', 0,0,'False',50,'Level 3_Boss wave',
  '{"data":{"70":{"min":200,"max":300},"40":{"min":100,"max":200},"0":{"min":40,"max":100}}}','Beaver');

-- LevelData: spawn tokens; a node's rows are read in id order, joined and split on ','.
-- 0 empty tick; E, E>H (H extra health), E>H>V (version V<V>_), E>H|D|C (drop id, count), A_B (one tick);
-- -1 wait for a clear field; -2|G|N give-away G (-1 Coin, -2 Health, 1..7 weapon, 50..52 NPC) of N,
--   -2|G|N>T the same, closing by itself when left unopened;
-- -3|S wait S seconds; -4 final wave; -5 coin pouch; 8 the boss.
-- Level 1 is the tutorial level: one Minion (tutorial 1), held by -1 until it dies, then three more.
CREATE TABLE LevelData (
    id      INTEGER PRIMARY KEY,             -- synthetic; fixes row order
    node_id INTEGER NOT NULL REFERENCES Node(id),
    data    TEXT
);
INSERT INTO LevelData (id, node_id, data) VALUES
 (1, 1, '1,-1,0,1>5,-3|2,1_1,-1'),
 (2, 2, '2,0,1>0>1,-3|3,2_1,-1,-2|-1|50,6,3>0|4|1,-2|5|2,-5,-1,-4,7>0>2_2,-1'),
 (3, 3, '4,0,5,-3|2,4_5,-2|-2|30>4,-1'),
 (4, 3, '-2|50|1,7,-5,-1,-4,8,-1');

-- BonusData: exactly one row; NULL last_played = first run.
CREATE TABLE BonusData (
    id                        INTEGER PRIMARY KEY CHECK (id = 1), -- synthetic, not read
    last_played               TEXT,              -- 'yyyy-MM-dd'
    last_notification         TEXT,              -- 'yyyy-MM-dd HH:mm:ss'
    successive_played_days    INTEGER NOT NULL,
    notification_time_seconds INTEGER NOT NULL,
    data                      TEXT    NOT NULL,  -- JSON; only key "2" is read
    notification_data         TEXT    NOT NULL   -- JSON keyed by userLevel
);
INSERT INTO BonusData VALUES (1, NULL, NULL, 0, 10800,
 '{"2":[{"Coins":300},{"Potions":3,"Moltov":3,"Kamikaze Bee":2}]}',
 '{"1":[{"Coins":200},{"Potions":3,"Moltov":3,"Penguin":2}],"2":[{"Coins":300},{"Potions":3,"Kamikaze Bee":3,"Penguin":2}],"3":[{"Coins":400},{"Potions":4,"Moltov":4,"Kamikaze Bee":3}]}');

-- Objectives: placeholder keys (no caller in the sources).
CREATE TABLE Objectives (
    key       TEXT    PRIMARY KEY,
    completed TEXT    NOT NULL,      -- 'True'/'False'
    killed    INTEGER NOT NULL
);
INSERT INTO Objectives VALUES ('Minion','False',0), ('FloatingBoss','False',0);

-- InAppPurchase: coin rows before potion rows.
CREATE TABLE InAppPurchase (
    id       INTEGER PRIMARY KEY,   -- synthetic; fixes row order
    isPosion TEXT    NOT NULL,      -- 'True' = potion pack
    cost     REAL    NOT NULL,      -- shown as "$"+cost
    quantity INTEGER NOT NULL,      -- display only
    android  TEXT    NOT NULL       -- store product id
);
INSERT INTO InAppPurchase VALUES
 (1,'False',0.99, 2500,'com.mibenix.ragemo.small_coins_pack_1000'),
 (2,'False',2.99, 7500,'com.mibenix.ragemo.medium_coins_5000'),
 (3,'False',9.99,25000,'com.mibenix.ragemo.large.coins.pack'),
 (4,'True', 0.99,   10,'com.mibenix.ragemo.small.milk.pack'),
 (5,'True', 1.99,   25,'com.mibenix.ragemo.large.medium.pack'),
 (6,'True', 4.99,  100,'com.mibenix.ragemo.large.milk.pack');

-- Npc: inferred; only id and unlocked are confirmed.
CREATE TABLE Npc (
    id          INTEGER PRIMARY KEY,
    name        TEXT    NOT NULL UNIQUE,
    unlocked    TEXT    NOT NULL,     -- the code writes 'true'
    level       INTEGER NOT NULL,
    buy_cost    INTEGER NOT NULL,     -- unlock and upgrade price
    cost        INTEGER NOT NULL,     -- elixir cost, <= elixir_fill_time
    health      REAL    NOT NULL,
    damage      REAL    NOT NULL,
    speed       REAL    NOT NULL,
    interval    REAL    NOT NULL,
    subTitle    TEXT    NOT NULL,
    description TEXT    NOT NULL
);
INSERT INTO Npc VALUES
 (1,'Beaver', 'False',0,1500,3,80,6,0.8,0,  'Beaver', 'Bites ground enemies.'),
 (2,'Pig',    'False',0,2500,5,60,0,0.6,1.5,'Pig',    'Shoots M29 rounds at ground enemies.'),
 (3,'Chicken','False',0,2000,4,70,8,1.0,0,  'Chicken','Punches and uppercuts.');

-- Tutorial: inferred table; ids 1, 2, 5, 6, 7 are used.
CREATE TABLE Tutorial (
    id          INTEGER PRIMARY KEY,
    description TEXT    NOT NULL,
    finished    TEXT    NOT NULL        -- 'True'/'False'
);
INSERT INTO Tutorial VALUES
 (1,'Tap an enemy to shoot it','False'),
 (2,'Drag a secondary weapon onto the field','False'),
 (3,'(unused id)','False'),
 (4,'(unused id)','False'),
 (5,'Tap the bubble to collect a gift','False'),
 (6,'Shoot the flying coin pouch','False'),
 (7,'Choose a level on the map','False');

COMMIT;
