// Stand-in for the game's servers: platform HTTP, game HTTP (under /s1), queue and battle Socket.IO, in memory.
'use strict';
const http = require('http');
const { Server } = require('socket.io');

const HOST = '127.0.0.1';
const PLATFORM_PORT = +process.env.PLATFORM_PORT || 18080;
const GAME_PORT = +process.env.GAME_PORT || 18081;
const QUEUE_PORT = +process.env.QUEUE_PORT || 18082;
const BATTLE_PORT = +process.env.BATTLE_PORT || 18083;
const COOKIE_KEY = 'sess';

// ---- numbers shared with the client's static tables (read from them) ----
const table = (n) => require('fs').readFileSync(`${__dirname}/../../src/Resources/StaticData/${n}`, 'utf8');
const json = (n) => JSON.parse(table(n + '.json'));
const GOLD = 11001, CHIP = 11002, TICKET = 11003, LOTTERY = 11004;
const START_ITEMS = { [GOLD]: 1000, [CHIP]: 0, [TICKET]: 0 };
const BASE = Object.fromEntries(table('BaseTable.txt').split('|').map(kv => kv.split('`')).map(([k, v]) => [k, +v]));
const AD_REWARD = json('AdRewardTable')[1].item[0];      // ads 109 and 110
const BIND_REWARD = [{ id: GOLD, num: 1000 }];           // 108
// BattleTypesTable: sub = entry cost, coin[1] = winner's gold, reward = winner's extra items; players = seats (4 at table 4)
const BATTLE_TYPES = json('BattleTypesTable');
for (const id in BATTLE_TYPES) BATTLE_TYPES[id].players = id === '4' ? 4 : 2;
const INVITE_GIFTS = json('InviteGiftTable');            // rows "1".."5": item (id 0 = none)
// WcNumsTable rows: dice granted = min(floor(count/arg)*num, max)
const WC_NUMS = Object.values(json('WcNumsTable'));
const WC_REWARD = json('WcRewardTable'), WC_ROUND = json('WcRoundTable');   // squares of the dice board; rewards of laps
// Lottery wheel (LotteryTable): subItem = LOTTERY turns, LOTTERY_DAILY turns a day at any level, 8 slots
const LOTTERY_DAILY = 3;
const LOTTERY_SLOTS = [{ id: GOLD, num: 50 }, { id: GOLD, num: 100 }, { id: CHIP, num: 1 }, { id: GOLD, num: 200 },
    { id: CHIP, num: 3 }, { id: GOLD, num: 500 }, { id: TICKET, num: 1 }, { id: CHIP, num: 10 }];
// ExchangeItemsTable: cost = sub[0].num tickets; virtual goods credit an item at once (the table only names it)
const EXCHANGE = json('ExchangeItemsTable'), EXCHANGE_GIVE = { 3: { id: GOLD, num: 5000 } };
// TreasureTable: price item.num tickets, musr bets an issue, max issues a week
const TREASURE = Object.values(json('TreasureTable'))[0];
const SAFE = new Set(Object.values(json('BattleSafeTable')).filter(x => x.ifsafe).map(x => x.id - 1));   // absolute track cells
// robots fill a match after ROBOT_WAIT_MS: longer than the search page's 10 s before Cancel is enabled
const TURN_MS = 20000, ROBOT_WAIT_MS = +(process.env.ROBOT_WAIT_MS || 12000), ROBOT_ROLL_MS = 1000;
const ANNOUNCES = [{ _id: '1', cid: 1, sdk: 'all', sid: [1], sort: 1, name: 'Welcome', TType: 1, status: 1, hot: '1', img: '',
    content: 'Welcome to the test servers.' }];

// ---- helpers ----
let seq = 1000;
const uid = (p) => p + (++seq) + Math.random().toString(36).slice(2, 8);
const rnd = (a, b) => a + Math.floor(Math.random() * (b - a + 1));
const ymd = (d) => d.getFullYear() * 10000 + (d.getMonth() + 1) * 100 + d.getDate();
const monday = (d) => { const m = new Date(d); m.setDate(d.getDate() - ((d.getDay() + 6) % 7)); return ymd(m); };
const dateOf = (n) => new Date(Math.floor(n / 10000), Math.floor(n / 100) % 100 - 1, n % 100);
class Fail extends Error {}
const fail = (key) => { throw new Fail(key); };

// ---- platform state ----
const accounts = {};   // guid -> {guid, binds:[{_id,sdk,guid,token}]}
const byGuest = {}, byFb = {}, byAccess = {};

function platformLogin(q) {
    let guid;
    if (q.token) {
        guid = byFb[q.token];
        // an account made by a Facebook sign-in is bound to it from the start
        if (!guid) { guid = uid('g'); accounts[guid] = { guid, binds: [{ _id: uid('b'), sdk: 'fb', guid, token: q.token }] }; byFb[q.token] = guid; }
    } else if (q.username) {
        guid = byGuest[q.username];
        if (!guid) { guid = uid('g'); accounts[guid] = { guid, binds: [] }; byGuest[q.username] = guid; }
    } else fail('PI_LOGIN_FAIL');
    const access = uid('a');
    byAccess[access] = { guid, token: q.token || null };
    return { guid, gzone: ['1'], access };
}
function accessOf(a) { return byAccess[a] || fail('logout'); }

const platform = {
    '/login': (q) => platformLogin(q),
    '/server': (q) => { accessOf(q.access); return { 1: { _id: 1, remote: `http://${HOST}:${GAME_PORT}`, name: 'S1', status: 2,
        time: startTime, online: Object.keys(sessions).length } }; },
    '/config': (q) => { accessOf(q.access); return ANNOUNCES; },
    '/bind/list': (q) => (accounts[q.guid] ? accounts[q.guid].binds.map(b => ({ _id: b._id, sdk: b.sdk, guid: b.guid })) : []),
    '/bind/submit': (q) => {
        const g = accessOf(q.access1), f = accessOf(q.access2), acc = accounts[g.guid];
        if (!f.token || acc.binds.some(b => b.sdk === 'fb')) fail('PI_BIND_FAIL');
        if (f.guid !== g.guid && roleOf(f.guid)) fail('PI_BIND_FAIL');   // that fb account already plays a role
        byFb[f.token] = g.guid;
        if (f.guid !== g.guid) accounts[f.guid].binds = accounts[f.guid].binds.filter(x => x.token !== f.token);
        acc.binds.push({ _id: uid('b'), sdk: 'fb', guid: g.guid, token: f.token });
        return 'ok';
    },
    '/bind/remove': (q) => {
        const f = accessOf(q.access), acc = accounts[f.guid];
        const b = acc.binds.find(x => x.sdk === 'fb' && x.token === f.token) || fail('PI_UNBIND_FAIL');
        acc.binds.splice(acc.binds.indexOf(b), 1);
        delete byFb[b.token];
        return 'ok';
    },
    '/logger': (q) => { console.log('[stat]', q.name || JSON.stringify(q)); return 'ok'; },
    // test setup only (tests and player runs, not the game): give a role items by its name
    '/test/give': (q) => { const r = Object.values(roles).find(x => x.name === q.name) || fail('PI_NO_ROLE'); add(r, +q.id, +q.num); return r.items[q.id]; },
    // test setup only: move the weekly draw's clock by whole days; add wins to a role (by its name) on the leaderboards
    '/test/clock': (q) => (ctShiftDays = +q.days || 0),
    '/test/win': (q) => {
        const r = Object.values(roles).find(x => x.name === q.name) || fail('PI_NO_ROLE');
        for (const k of rankKeys()) { const t = wins[k] = wins[k] || {}; t[r._id] = (t[r._id] || 0) + (+q.num || 1); }
        return 0;
    },
};

// ---- game state ----
const sessions = {};   // cookie val -> guid
const roles = {};      // role _id -> role record (+ private fields guid, items, daily)
let roleSeq = 100000;
const wins = {};       // ranking key -> {roleId: wins}
// robots already on the leaderboards (120, so that the ranking list's paging reaches its 100 cap): 120..1 wins
const rankBots = {};
for (let i = 1; i <= 120; i++) {
    rankBots['rb' + i] = { _id: 'rb' + i, name: 'Robot' + i, lv: 1, icon: '1' };
    for (const k of rankKeys()) (wins[k] = wins[k] || {})['rb' + i] = 121 - i;
}
const treasure = { issues: {}, records: [], winners: [] }; // issues["sign|key"] = [roleIds]

function roleOf(guid) { return Object.values(roles).find(r => r.guid === guid); }
function pub(r) {
    const o = {};
    for (const k of ['_id', 'name', 'icon', 'union', 'lv', 'step', 'bindAward', 'ExDays', 'totalMatch', 'totalWin', 'killed',
        'killNumber', 'wcArr', 'inviteFriend', 'address']) o[k] = r[k];
    return o;
}
function itemsOf(r) { const o = {}; for (const id in r.items) o[id] = { id: +id, val: r.items[id] }; return o; }
function today(r) {
    const d = ymd(new Date());
    if (!r.daily || r.dailyDate !== d) {
        r.dailyDate = d;
        r.daily = { login: 1, battle: 0, wcShare: 0, wcAd: 0, wcUse: 0, offlineBattle: 0, gladTime: 0, adTime: { num: 0, max: BASE.adTurnNum } };
        r.ExDays++;
        r.items[LOTTERY] = Math.max(r.items[LOTTERY] || 0, LOTTERY_DAILY);
    }
    return r.daily;
}
function add(r, id, num) { r.items[id] = (r.items[id] || 0) + num; }
function take(r, id, num, key) { if ((r.items[id] || 0) < num) fail(key); r.items[id] -= num; }
function spend(r, id, num) { r.items[id] = Math.max(0, (r.items[id] || 0) - num); }   // what a battle costs, down to 0
function checkName(name, self) {
    if (!name || name.length < 2 || name.length > 16) fail('PI_NAME_LENGTH_WARRING');
    if (/[`~!@#$^&*()=|{}':;,\[\].<>/?！￥…（）—【】‘；：”“。，、？]/.test(name)) fail('PI_NAME_LENGTH_ILLEGAL');
    if (Object.values(roles).some(r => r !== self && r.name === name)) fail('PI_NAME_EXIST');
}
function remainAds(d) { return d.adTime ? d.adTime.max - d.adTime.num : BASE.adTurnNum; }
function rankKeys() { const d = new Date(); const m = new Date(d.getFullYear(), d.getMonth(), 1); return ['bwintot', 'bwinweek' + monday(d), 'bwinmonth' + ymd(m)]; }
function diceLeft(d) { return WC_NUMS.reduce((s, w) => s + Math.min(Math.floor(d[w.key] / w.arg) * w.num, w.max), 0) - d.wcUse; }

// treasure: the issue in progress of the current week; an issue is drawn when musr bets are in
let ctShiftDays = 0;
const ctNow = () => new Date(Date.now() + ctShiftDays * 864e5);
function ctCurrent() {
    const sign = monday(ctNow());
    let key = 1;
    while (key < TREASURE.max && (treasure.issues[sign + '|' + key] || []).length >= TREASURE.musr) key++;
    return { sign, key, num: (treasure.issues[sign + '|' + key] || []).length };
}
function ctSettle() {   // bets of past weeks' unfilled issues become refundable
    const now = ymd(ctNow());
    for (const rec of treasure.records) if (rec.val === 1 && ymd(new Date(dateOf(rec.time).getTime() + 7 * 864e5)) <= now) rec.val = 3;
}

// id -> [path, handler(q, role, guid)]; a handler returns ret, and its role's cache parts go out with it
const game = {
    '/login': (q) => {
        const a = accessOf(q.access), val = uid('c');
        sessions[val] = a.guid;
        const r = roleOf(a.guid);
        return { roles: r ? [{ _id: r._id, name: r.name, time: r.time, lv: r.lv }] : [], cookie: { key: COOKIE_KEY, val },
            queue: { url: HOST, port: QUEUE_PORT } };
    },
    '/role/create': (q, r, guid) => {
        if (r) fail('PI_ROLE_EXIST');
        checkName(q.name, null);
        const id = String(++roleSeq);
        r = roles[id] = { _id: id, guid, name: q.name, icon: q.icon || '1', union: +q.union || 1, lv: 1, step: 0, bindAward: 0, ExDays: 0,
            totalMatch: 0, totalWin: 0, killed: 0, killNumber: 0, wcArr: [0, 0], inviteFriend: { inviteNum: 0, getGiftNum: 0 },
            address: null, time: Date.now(), items: { ...START_ITEMS }, invitedBy: null, shares: 0, exchanges: [] };
        today(r);
        return { _id: id, name: r.name, time: r.time, lv: r.lv };
    },
    '/role/select': (q, r) => pub(r || fail('PI_NO_ROLE')),
    '/getter/data/item': (q, r) => itemsOf(r),
    '/getter/data/daily': (q, r) => today(r),
    '/role/rename/rename': (q, r) => {
        if (q.name !== undefined && q.name !== r.name) checkName(q.name, r);
        if (q.name) r.name = q.name;
        if (q.icon) r.icon = q.icon;
        if (q.union) r.union = +q.union;
        return 0;
    },
    '/active/bind': (q, r, guid) => {
        if (!accounts[guid].binds.some(b => b.sdk === 'fb')) fail('PI_BIND_FIRST');
        if (r.bindAward >= 1) fail('PI_REWARD_TAKEN');
        r.bindAward = 1;
        BIND_REWARD.forEach(x => add(r, x.id, x.num));
        return 'ok';
    },
    '/ad/normalAd': (q, r) => {
        const d = today(r);
        if (remainAds(d) <= 0) fail('PI_NO_AD');
        d.adTime = { num: (d.adTime ? d.adTime.num : 0) + 1, max: BASE.adTurnNum };
        add(r, AD_REWARD.id, AD_REWARD.num);
        return remainAds(d);
    },
    '/ad/gladTime': (q, r) => {
        const d = today(r);
        if (d.gladTime >= BASE.adNocoinNum) fail('PI_NO_AD');
        d.gladTime++;
        add(r, AD_REWARD.id, AD_REWARD.num);
        return BASE.adNocoinNum - d.gladTime;
    },
    '/ad/reduceTime': (q, r) => {   // sent before the day's first ad (all adTurnNum left); keeps the record, uses no ad
        const d = today(r);
        d.adTime = { num: d.adTime ? d.adTime.num : 0, max: BASE.adTurnNum };
        return remainAds(d);
    },
    '/shop/exchangeShop/address': (q, r) => {
        for (const k of ['firstName', 'lastName', 'phone', 'email', 'address']) if (!q[k]) fail('PI_ADDRESS_INCOMPLETE');
        r.address = { firstName: q.firstName, lastName: q.lastName, phone: q.phone, email: q.email, address: q.address };
        return 0;
    },
    '/shop/exchangeShop/getAddress': (q, r) => r.address,
    '/shop/exchangeShop/buy': (q, r) => {
        const row = EXCHANGE[q.itemId] || fail('PI_EXCHANGE_NO_ITEM');
        if (!row.virtualGoods && !r.address) fail('PI_EXCHANGE_NO_ADDRESS');
        take(r, TICKET, row.sub[0].num, 'PI_NO_ENOUGH_COUPONS');
        if (row.virtualGoods) add(r, EXCHANGE_GIVE[row.id].id, EXCHANGE_GIVE[row.id].num);
        r.exchanges.push({ itemId: +q.itemId, time: Date.now() });
        return r.items[TICKET];
    },
    '/getter/sort': (q, r) => {
        const tab = wins[q.key] || {};
        const who = (id) => roles[id] || rankBots[id];
        const all = Object.keys(tab).filter(id => who(id) && tab[id] > 0).sort((a, b) => tab[b] - tab[a] || a.localeCompare(b));
        const si = Math.max(0, +q.si || 0), ei = q.ei === undefined ? si + 19 : +q.ei;
        const rows = all.slice(si, ei + 1).map((id, i) => ({ _id: id, name: who(id).name, lv: who(id).lv, val: tab[id], sort: si + i, icon: who(id).icon }));
        return { sort: all.indexOf(r._id), rows };
    },
    '/invite/inviteFriend': (q, r) => {
        const inv = roles[q.uid];
        if (!inv || inv === r) fail('PI_INVITE_ERROR');
        if (r.invitedBy) fail('PI_INVITE_ERROR');
        r.invitedBy = inv._id;
        inv.inviteFriend.inviteNum++;
        return inv.inviteFriend.inviteNum;
    },
    '/invite/getGift': (q, r) => {
        const f = r.inviteFriend, top = Math.min(f.inviteNum, Object.keys(INVITE_GIFTS).length);
        if (top <= f.getGiftNum) fail('PI_INVITE_ERROR');
        for (let i = f.getGiftNum + 1; i <= top; i++) INVITE_GIFTS[i].item.forEach(x => x.id && add(r, x.id, x.num));
        f.getGiftNum = top;
        return String(top);
    },
    '/invite/shareFriend': (q, r) => ++r.shares,
    '/battle/result': (q, r) => battleResult(q.id, r),
    '/battle/offline': (q, r) => {
        const d = today(r);
        let got = 0;
        if (d.offlineBattle < BASE.offlineRewardNum) { got = BASE.offlineRewardItemNum; add(r, GOLD, got); }
        d.offlineBattle++;
        return got;
    },
    '/getter/role/simple': (q) => {
        const keys = (q.key || '_id').split(','), o = {};
        for (const id of String(q.uid || '').split(',')) {
            const x = roles[id];
            if (!x) continue;
            const p = pub(x), row = {};
            keys.forEach(k => { if (k in p) row[k] = p[k]; });
            o[id] = row;
        }
        return o;
    },
    '/active/worldCruise/share': (q, r) => {
        const d = today(r);
        if (q.id === '3') return ++d.wcShare;
        if (q.id === '4') return ++d.wcAd;
        return fail('PI_EVENT_WC_16');
    },
    '/active/worldCruise/submit': (q, r) => {
        const d = today(r);
        if (diceLeft(d) <= 0) fail('PI_EVENT_WC_16');
        d.wcUse++;
        const random = rnd(1, 6);
        let pos = r.wcArr[0] + random;
        if (!WC_REWARD[pos]) {   // past the board's last square
            const x = WC_ROUND[(r.wcArr[1] % Object.keys(WC_ROUND).length) + 1];
            add(r, x.item, x.num);
            pos = 0;
            r.wcArr = [0, r.wcArr[1] + 1];
        } else {
            const x = WC_REWARD[pos];
            add(r, x.item, x.num);
            r.wcArr = [pos, r.wcArr[1]];
        }
        return { random };
    },
    '/active/lottery/submit': (q, r) => {
        today(r);
        take(r, LOTTERY, 1, 'PI_NO_LOTTERY');
        const i = rnd(0, LOTTERY_SLOTS.length - 1), x = LOTTERY_SLOTS[i];
        add(r, x.id, x.num);
        return i;   // the wheel's slot (0-based); the prize goes out in the cache
    },
    '/active/lottery/share': (q, r) => {
        const d = today(r);
        if (r.lotteryShareDay === r.dailyDate) fail('PI_REWARD_TAKEN');   // one shared turn a day
        r.lotteryShareDay = r.dailyDate;
        add(r, LOTTERY, 1);
        return r.items[LOTTERY];
    },
    '/role/step': (q, r) => { const s = +q.step; if (!(s >= 0)) fail('PI_STEP_ERROR'); r.step = s; return s; },
    '/treasure/data': () => ctCurrent(),
    '/treasure/submit': (q, r) => {
        const c = ctCurrent(), k = c.sign + '|' + c.key;
        if (c.key >= TREASURE.max || c.num >= TREASURE.musr) fail('PI_TREASURE_main_15');   // issue max: the week's draws are over
        const list = treasure.issues[k] = treasure.issues[k] || [];
        if (list.includes(r._id)) fail('PI_TREASURE_main_12');
        take(r, TICKET, TREASURE.item.num, 'PI_NO_ENOUGH_COUPONS');
        list.push(r._id);
        treasure.records.push({ _id: uid('t'), val: 1, uid: r._id, key: c.key, time: c.sign });
        if (list.length >= TREASURE.musr) {   // draw
            const w = list[rnd(0, list.length - 1)];
            for (const rec of treasure.records) if (rec.time === c.sign && rec.key === c.key) rec.val = rec.uid === w ? 8 : 2;
            treasure.winners.unshift({ uid: w, key: c.key, time: c.sign, name: roles[w].name });
        }
        return ctCurrent();
    },
    '/treasure/cancel': (q, r) => {
        ctSettle();
        const rec = treasure.records.find(x => x.uid === r._id && x.time === +q.time && x.key === +q.key && x.val === 3) || fail('PI_REFUND_FAIL');
        rec.val = 4;
        add(r, TICKET, TREASURE.item.num);
        return 0;
    },
    '/treasure/record': (q, r) => {
        ctSettle();
        const size = +q.size || 20, page = Math.max(1, +q.page || 1);
        const mine = treasure.records.filter(x => x.uid === r._id).reverse();
        return { rows: mine.slice((page - 1) * size, page * size) };
    },
    '/treasure/winning': (q) => treasure.winners.slice(0, +q.size || 10),
    '/shop/exchangeRupee': (q, r) => {
        if (r.ExDays < BASE.exchangeDays) fail('PI_EXCHANGE_14');
        const n = +q.num;
        if (!(n > 0)) fail('PI_EXCHANGE_16');
        take(r, CHIP, n, 'PI_NO_ENOUGH_CHIPS');
        add(r, TICKET, n * BASE.exchangeRupee);
        return r.items[TICKET];
    },
};

// ---- HTTP ----
const startTime = Date.now();
function envelope(res, code, err, ret, cache) {
    const body = JSON.stringify({ code, err, ret: ret === undefined ? null : ret, time: Date.now(), cache: cache || {} });
    res.writeHead(200, { 'Content-Type': 'application/json; charset=utf-8' });
    res.end(body);
}
// Plain files on the platform port (downloads, uploads, ad creatives and trackers): PUT/POST stores the body under
// /files/<name> and echoes it back; GET answers a stored body (404 if none); GET /files/ lists the requests seen.
// fbpic-<user>.png, unless stored, is the Facebook sign-in stand-in's picture of that user (a 1x1 PNG).
// remote-conf.json and remote-static.json are the remote config and static data the game loads at its start (useRemoteConf,
// useRemoteStaticData): a TreasureTable row for each week from 8 weeks back to 8 weeks on, made from the table's row.
const stored = {}, fileLog = [];
const FB_PIC = { type: 'image/png', raw: Buffer.from('iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGMwSDgAAAIUAVF6s6xeAAAAAElFTkSuQmCC', 'base64') };
function files(req, res, u, raw) {
    const name = decodeURIComponent(u.pathname.slice(7));
    if (!name) { res.writeHead(200, { 'Content-Type': 'application/json' }); return res.end(JSON.stringify(fileLog)); }
    fileLog.push(req.method + ' ' + name + u.search);
    if (req.method === 'PUT' || req.method === 'POST') stored[name] = { type: req.headers['content-type'] || 'application/octet-stream', raw };
    const f = stored[name] || (/^fbpic-/.test(name) && FB_PIC) || remote(name, req);
    if (!f) { res.writeHead(404); return res.end(); }
    res.writeHead(200, { 'Content-Type': f.type, 'Content-Length': f.raw.length });
    res.end(f.raw);
}
function remote(name, req) {
    let r;
    if (name === 'remote-conf.json') r = { staticDataUrl: `http://${req.headers.host}/files/remote-static.json`, staticDataSize: '1 KB', staticDataVersion: '1' };
    else if (name === 'remote-static.json') {
        r = { TreasureTable: {} };
        for (let w = -8; w <= 8; w++) { const sign = monday(new Date(Date.now() + w * 7 * 864e5)); r.TreasureTable[sign] = { ...TREASURE, id: sign }; }
    }
    return r && { type: 'application/json', raw: Buffer.from(JSON.stringify(r)) };
}
function serve(table, isGame) {
    return (req, res) => {
        const u = new URL(req.url, 'http://x');
        const chunks = [];
        req.on('data', c => { chunks.push(c); });
        req.on('end', () => {
            const raw = Buffer.concat(chunks), body = raw.toString();
            if (!isGame && u.pathname.startsWith('/files/')) return files(req, res, u, raw);
            const q = Object.fromEntries(u.searchParams);
            if (body && /urlencoded/.test(req.headers['content-type'] || '')) Object.assign(q, Object.fromEntries(new URLSearchParams(body)));
            let path = u.pathname.replace(/\/+$/, '') || '/';
            if (isGame) { if (!path.startsWith('/s1/')) { res.writeHead(404); return res.end(); } path = path.slice(3); }
            const h = table[path];
            if (!h) return envelope(res, 1, 'PI_NOT_SUPPORTED', null, null);
            try {
                let r = null, guid = null;
                if (isGame && path !== '/login') {
                    guid = sessions[q[COOKIE_KEY]] || fail('logout');
                    r = roleOf(guid);
                    if (!r && path !== '/role/create') fail('PI_NO_ROLE');
                }
                const ret = h(q, r, guid);
                r = r || (guid && roleOf(guid));
                const cache = {};
                if (r) { cache.role = pub(r); cache.item = itemsOf(r); cache.daily = today(r); }
                envelope(res, 0, '', ret, cache);
            } catch (e) {
                if (!(e instanceof Fail)) console.error(e);
                envelope(res, 1, e instanceof Fail ? e.message : 'PI_SERVER_ERROR', null, null);
            }
        });
    };
}

// ---- queue (matching and friend rooms) ----
const queueIo = new Server({ cors: { origin: '*' } });
const waiting = {};    // battle type -> [{sock, info}]
const rooms = {};      // code -> {code, master, members:[{sock, info}], started}
const battles = {};    // id -> battle
const queueSid = {};   // queue socket id -> role id (a battle connection may name its player by it)

function playerInfo(r, site) {
    return { uid: r._id, name: r.name, icon: r.icon, union: r.union, coin: r.items[GOLD] || 0, hp: 5, site: site || 0, Color: 0,
        killNumber: 0, killed: 0, maxPoint: 0, isRobot: false, sid: 0 };
}
function robotUid(taken) {
    let id;
    do id = 'z' + String(rnd(0, 99)).padStart(2, '0') + String(rnd(0, 99)).padStart(2, '0'); while (taken.includes(id));
    return id;
}
function dropFromQueue(sock) {
    for (const t in waiting) {
        const w = waiting[t], i = w.findIndex(x => x.sock === sock);
        if (i >= 0) { w.splice(i, 1); if (!w.length) { clearTimeout(w.timer); delete waiting[t]; } }
    }
}
function leaveRoom(sock) {
    const room = rooms[sock.data.room];
    sock.data.room = null;
    if (!room || room.started) return;
    room.members = room.members.filter(m => m.sock !== sock);
    if (!room.members.length) { delete rooms[room.code]; return; }
    if (room.master === sock.data.role._id) room.master = room.members[0].info.uid;
    for (const m of room.members) m.sock.emit('leave', { uid: sock.data.role._id, master: room.master });
}
function startMatch(type, members, roomCode) {
    const bt = BATTLE_TYPES[type];
    const ids = members.map(m => m.info.uid);
    const seats = roomCode ? members.length : bt.players;
    const list = members.map(m => ({ uid: m.info.uid, name: m.info.name, icon: m.info.icon, coin: m.info.coin, union: m.info.union, robot: false }));
    while (list.length < seats) { const id = robotUid(ids); ids.push(id); list.push({ uid: id, name: '', icon: '', coin: 0, union: 0, robot: true }); }
    const b = createBattle(type, roomCode, list);
    const msg = { id: b.id, type: String(roomCode ? 0 : type), url: HOST, port: BATTLE_PORT,
        player: list.map(p => ({ uid: p.uid, name: p.name, icon: p.icon, coin: p.coin, union: p.union })) };
    for (const m of members) m.sock.emit('success', msg);
}
function tryMatch(type) {
    const w = waiting[type], bt = BATTLE_TYPES[type];
    if (!w) return;
    while (w.length >= bt.players) startMatch(type, w.splice(0, bt.players));
    clearTimeout(w.timer);
    if (!w.length) { delete waiting[type]; return; }
    w.timer = setTimeout(() => { if (waiting[type] === w && w.length) { delete waiting[type]; startMatch(type, w.splice(0)); } }, ROBOT_WAIT_MS);
}

queueIo.on('connection', (sock) => {
    const [, rid, cookie] = String(sock.handshake.query.token || '').split('|');
    const r = roles[rid];
    if (!r || sessions[cookie] !== r.guid) { sock.emit('errmsg', { code: 1, msg: 'logout' }); sock.disconnect(true); return; }
    sock.data.role = r;
    queueSid[sock.id] = r._id;
    sock.on('join', (type) => {
        type = +(typeof type === 'object' && type ? Object.values(type)[0] : type);
        const bt = BATTLE_TYPES[type];
        if (!bt) return sock.emit('errmsg', { code: 2, msg: 'unknown battle type' });
        if ((r.items[bt.sub.id] || 0) < bt.sub.num) return sock.emit('errmsg', { code: 3, msg: 'not enough coins' });
        dropFromQueue(sock);
        (waiting[type] = waiting[type] || []).push({ sock, info: playerInfo(r) });
        sock.emit('join', { id: '', type, this: sock.id });
        tryMatch(type);
    });
    sock.on('room_create', () => {
        leaveRoom(sock);
        let code;
        do code = String(rnd(100000, 999999)); while (rooms[code]);
        rooms[code] = { code, master: r._id, members: [{ sock, info: playerInfo(r, 1) }], started: false };
        sock.data.room = code;
        sock.emit('join', { id: code, type: 0 });
        sock.emit('room', { player: rooms[code].members.map(m => m.info) });
    });
    sock.on('room_join', (code) => {
        code = String(code === null || code === undefined ? '' : code).replace(/"/g, '').trim();
        const room = rooms[code];
        if (!room) return sock.emit('errmsg', { code: 4, msg: 'room not found' });
        if (room.started) return sock.emit('errmsg', { code: 5, msg: 'room already started' });
        if (room.members.length >= 4 && !room.members.some(m => m.info.uid === r._id)) return sock.emit('errmsg', { code: 6, msg: 'room full' });
        room.members = room.members.filter(m => m.info.uid !== r._id);
        const info = playerInfo(r, room.members.length + 1);
        for (const m of room.members) m.sock.emit('online', info);
        room.members.push({ sock, info });
        sock.data.room = code;
        sock.emit('join', { id: code, type: 0 });
        sock.emit('room', { player: room.members.map(m => m.info) });
    });
    sock.on('room_start', () => {
        const room = rooms[sock.data.room];
        if (!room) return sock.emit('errmsg', { code: 4, msg: 'room not found' });
        if (room.master !== r._id) return sock.emit('errmsg', { code: 7, msg: 'only the room master can start' });
        if (room.members.length < 2) return sock.emit('errmsg', { code: 8, msg: 'not enough players' });
        room.started = true;
        delete rooms[room.code];
        startMatch(0, room.members, room.code);
    });
    sock.on('leave', () => { dropFromQueue(sock); leaveRoom(sock); });
    sock.on('destroy', () => { dropFromQueue(sock); sock.data.room = null; sock.disconnect(true); });
    sock.on('disconnect', () => { dropFromQueue(sock); leaveRoom(sock); });
    sock.emit('ready', {});
});

// ---- battle (rules as the client's BattleLogic plays them) ----
const battleIo = new Server({ path: '/socket.io/s', cors: { origin: '*' } });
const MAXP = 56;

function createBattle(type, roomCode, list) {
    const sites = list.length === 2 ? [1, 3] : [1, 2, 3, 4];
    const b = { id: uid('b'), type, room: roomCode, over: false, order: [], cur: 0, phase: 'wait', point: 0, six: 0,
        ate: false, ended: false, operated: true, timer: null, hello: new Set(), paid: new Set(), created: Date.now(), turnAt: 0 };
    b.players = list.map((p, i) => ({ ...p, site: sites[i], socks: new Set(), online: p.robot, disconnectTime: 0, kills: 0, deaths: 0,
        maxPoint: 0, face: 0, out: false, planes: [1, 2, 3, 4].map(n => ({ site: n, type: 0, true_address: 0, userSite: sites[i] })) }));
    battles[b.id] = b;
    b.timer = setTimeout(() => begin(b), 15000);   // begin even if someone never says hello
    return b;
}
const abs = (p, pl) => (pl.true_address + (p.site - 1) * 13) % 52;
const curP = (b) => b.players[b.cur];
const active = (b) => b.players.filter(p => !p.out);
function emitAll(b, ev, data) { battleIo.to(b.id).emit(ev, data); }
function stateMsg(b) {
    const user = {};
    for (const p of b.players) {
        const plane = {};
        p.planes.forEach((pl, i) => { plane['plane' + (i + 1)] = { ...pl }; });
        // the client reads killed as kills made and killNumber as times killed (BattleManager.RefreshBattleInfo)
        user[p.site] = { uid: p.uid, name: p.name, icon: p.icon, site: p.site, disconnectTime: p.disconnectTime, killNumber: p.deaths,
            killed: p.kills, maxPoint: p.maxPoint, face: p.face, result: p.out ? 1 : 0, plane };
    }
    const left = b.turnAt ? Math.max(0, Math.ceil((b.turnAt + TURN_MS - Date.now()) / 1000)) : TURN_MS / 1000;
    return { uid: b.id, time: Math.max(0, TURN_MS / 1000 - left), nextPlayer: curP(b).site, user };
}
function arm(b) {
    clearTimeout(b.timer);
    if (b.over) return;
    const p = curP(b);
    b.turnAt = Date.now();
    if (p.robot && b.phase === 'roll') b.timer = setTimeout(() => roll(b, rnd(1, 6)), ROBOT_ROLL_MS);
    else if (p.robot || !p.online) b.timer = setTimeout(() => noAction(b), p.robot ? 5000 : 3000);
    else b.timer = setTimeout(() => noAction(b), TURN_MS);
}
function begin(b) {
    if (b.phase !== 'wait' || b.over) return;
    b.phase = 'roll';
    arm(b);
}
function roll(b, point) {
    const p = curP(b);
    b.phase = 'act'; b.point = point; b.operated = true;
    if (point === 6) p.maxPoint++;
    emitAll(b, 'roll_dice', { uid: p.uid, point });
    if (p.robot) { b.operated = false; arm(b); return; }   // robots only pass
    const moves = p.planes.filter(x => (x.type === 1 || x.type === 2) && x.true_address + point <= MAXP);
    const idle = p.planes.filter(x => x.type === 0);
    if (point === 6 && !moves.length && idle.length === 1) return outHome(b, p.planes.indexOf(idle[0]) + 1);
    if ((point !== 6 || moves.length + idle.length <= 1) && moves.length === 1) return move(b, p.planes.indexOf(moves[0]) + 1);
    if (!moves.length && (point !== 6 || !idle.length)) b.operated = false;
    arm(b);
}
function outHome(b, n) {
    const p = curP(b), pl = p.planes[n - 1];
    if (!pl || pl.type !== 0 || b.point !== 6) return;
    pl.type = 1; pl.true_address = 0;
    b.phase = 'done';
    emitAll(b, 'out_home', { ret: [{ uid: p.uid, p: 0, type: 1, planeId: 'plane' + n }] });
    arm(b);
}
function move(b, n) {
    const p = curP(b), pl = p.planes[n - 1];
    if (!pl || (pl.type !== 1 && pl.type !== 2)) return;
    const pos = pl.true_address + b.point;
    if (pos > MAXP) return;
    pl.true_address = pos;
    pl.type = pos <= 50 ? 1 : pos < MAXP ? 2 : 3;
    const ret = [{ uid: p.uid, p: pos, type: pl.type, planeId: 'plane' + n }];
    if (pl.type === 3) b.ended = true;
    if (pl.type === 1 && !SAFE.has(abs(p, pl))) {
        for (const o of b.players) {
            if (o === p) continue;
            o.planes.forEach((x, i) => {
                if (x.type === 1 && abs(o, x) === abs(p, pl)) {
                    x.type = 0; x.true_address = 0; o.deaths++; p.kills++; b.ate = true;
                    ret.push({ uid: o.uid, p: 0, type: 0, planeId: 'plane' + (i + 1) });
                }
            });
        }
    }
    b.phase = 'done';
    emitAll(b, 'move', { ret });
    if (p.planes.every(x => x.type === 3)) finish(b, p);
    arm(b);
}
function finish(b, p) {
    if (p.out) return;
    p.out = true;
    b.order.push(p.uid);
    emitAll(b, 'plane_end', { uid: p.uid });
    checkOver(b);
}
function escape(b, p) {
    if (p.out) return;
    p.out = true; p.escaped = true;
    emitAll(b, 'someone_escape', { uid: p.uid });
    checkOver(b);
    if (!b.over && curP(b) === p) nextTurn(b, true);
}
function checkOver(b) {
    const left = active(b);
    if (b.over || (left.length > 1 && left.some(p => !p.robot))) return;
    // robots never finish (they only pass): the client ranks them ahead of those who escaped by a plane_end of theirs
    left.forEach(p => { p.out = true; b.order.push(p.uid); if (p.robot) emitAll(b, 'plane_end', { uid: p.uid }); });
    b.players.filter(p => p.escaped).forEach(p => b.order.push(p.uid));
    b.over = true;
    clearTimeout(b.timer);
    emitAll(b, 'end', { order: b.order });
    setTimeout(() => { if (battles[b.id] === b) { emitAll(b, 'roomEmpty', {}); delete battles[b.id]; } }, 600000);
}
function nextTurn(b, force) {
    if (b.over) return;
    const p = curP(b);
    const again = !force && !p.out && ((b.point === 6 && b.six < 2 && b.operated) || b.ate || b.ended);
    if (again) b.six++;
    else {
        let i = b.cur;
        do i = (i + 1) % b.players.length; while (b.players[i].out && i !== b.cur);
        b.cur = i; b.six = 0;
    }
    b.ate = false; b.ended = false; b.point = 0; b.phase = 'roll';
    const plane = [];
    for (const o of b.players) o.planes.forEach((x, i) => plane.push({ id: 'plane' + (i + 1), uid: o.uid, true_address: x.true_address, type: x.type }));
    emitAll(b, 'roundOver', { uid: curP(b).uid, plane });
    arm(b);
}
function noAction(b) {
    if (b.over) return;
    const p = curP(b);
    if (b.phase === 'done') return nextTurn(b, false);   // moved but no roundOver came
    if (!p.robot) {
        p.disconnectTime++;
        emitAll(b, 'noAction', { uid: p.uid, disconnectTime: p.disconnectTime });
        if (p.disconnectTime >= 5) return escape(b, p);
    }
    nextTurn(b, !p.robot);
}
function onMessage(b, p, m) {
    if (!m || typeof m !== 'object' || b.over && m._mt !== 'face' && m._mt !== 'player_result') return;
    const mine = curP(b) === p;
    switch (m._mt) {
        case 'hello':
            b.hello.add(p.uid);
            if (b.players.every(x => x.robot || b.hello.has(x.uid))) begin(b);
            break;
        case 'roll_dice': if (mine && b.phase === 'roll') roll(b, rnd(1, 6)); break;
        case 'roll_dice_debug': if (mine && b.phase === 'roll') roll(b, Math.min(6, Math.max(1, +m.p || 1))); break;
        case 'out_home': if (mine && b.phase === 'act') outHome(b, +String(m.planeId).replace('plane', '')); break;
        case 'move': if (mine && b.phase === 'act') move(b, +String(m.planeId).replace('plane', '')); break;
        case 'roundOver': {
            const cp = curP(b);
            if (b.phase === 'wait') break;
            if (!cp.robot && !cp.online) { if (!mine) noAction(b); break; }   // others end an offline player's turn
            if ((!mine && !cp.robot) || b.phase === 'roll') break;             // and a robot's, after its roll
            if (m.type === '1' && !cp.robot) return noAction(b);
            nextTurn(b, false);
            break;
        }
        case 'escape': escape(b, p); break;
        case 'player_result': checkOver(b); break;
        case 'face':
            p.face++;
            emitAll(b, 'face', { uid: p.uid, faceId: String(m.faceId || '') });
            break;
    }
}
battleIo.on('connection', (sock) => {
    const q = sock.handshake.query, uid = queueSid[q.uid] || q.uid;
    const b = battles[q.bid], p = b && b.players.find(x => x.uid === uid && !x.robot);
    if (!p) { sock.emit('roomEmpty', {}); sock.disconnect(true); return; }
    sock.join(b.id);
    const back = !p.online;
    p.socks.add(sock); p.online = true; p.seen = true;
    emitAll(b, 'online', { uid: p.uid, site: p.site });
    if (back && b.phase !== 'wait') sock.to(b.id).emit('reconnection', { ret: { [p.uid]: { site: p.site, disconnectTime: p.disconnectTime } } });
    for (const o of b.players) if (o.seen && !o.online) sock.emit('offline', { uid: o.uid, disconnectTime: o.disconnectTime });
    sock.emit('battleConnect', stateMsg(b));
    if (back && curP(b) === p && b.phase !== 'wait') arm(b);
    sock.on('readyBattle', () => sock.emit('readyBattle', stateMsg(b)));
    sock.on('message', (m) => { if (typeof m === 'string') { try { m = JSON.parse(m); } catch (e) { return; } } onMessage(b, p, m); });
    sock.on('disconnect', () => {
        p.socks.delete(sock);
        if (p.socks.size || battles[b.id] !== b) return;
        p.online = false;
        if (b.over) return;
        emitAll(b, 'offline', { uid: p.uid, disconnectTime: p.disconnectTime });
        if (curP(b) === p) arm(b);
    });
});

// 119: 0 while the battle goes on; once it is over, 1 (win) or 2 (loss) and the role's record, entry and emoji costs and
// rewards are settled once (until then the client shows the gold less those costs)
function battleResult(id, r) {
    const b = battles[id];
    if (!b) return 3;
    if (!b.over) return 0;
    const win = b.order[0] === r._id;
    if (!b.paid.has(r._id)) {
        b.paid.add(r._id);
        const p = b.players.find(x => x.uid === r._id);
        if (p) {
            const bt = !b.room && BATTLE_TYPES[b.type];
            if (bt) { spend(r, bt.sub.id, bt.sub.num); spend(r, BASE.emojiCostKey, BASE.emojiCostVal * p.face); }
            r.totalMatch++; r.killNumber += p.kills; r.killed += p.deaths;
            today(r).battle++;
            if (win) {
                r.totalWin++;
                for (const k of rankKeys()) { wins[k] = wins[k] || {}; wins[k][r._id] = (wins[k][r._id] || 0) + 1; }
                if (bt) { add(r, GOLD, bt.coin[1]); bt.reward.forEach(x => add(r, x.id, x.num)); }
            }
        }
    }
    return win ? 1 : 2;
}

// ---- start ----
const servers = [
    [http.createServer(serve(platform, false)), PLATFORM_PORT],
    [http.createServer(serve(game, true)), GAME_PORT],
    [http.createServer(), QUEUE_PORT, queueIo],
    [http.createServer(), BATTLE_PORT, battleIo],
];
let up = 0;
for (const [srv, port, io] of servers) {
    if (io) io.attach(srv);
    srv.listen(port, HOST, () => { if (++up === servers.length) console.log('servers stand-in ready'); });
}
