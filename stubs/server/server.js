// Stand-in for the game's server (the real one cannot be had here): the HTTP API on 127.0.0.1:3038
// and the Socket.IO game server on 127.0.0.1:3039 that the Unity client talks to. Users, wallets,
// rooms and rounds live in memory, seeded from seed.json beside this file. Wire shapes follow what
// the client's code sends and reads.
//
// Env: HOST (127.0.0.1), BETTING_SECONDS (20), STOP_SECONDS (3), RESULT_SECONDS (10),
// SEED_FILE (./seed.json), STATE_FILE (none).
//
// With STATE_FILE set, the state (users, tokens, cash and withdraw requests, settings, and each
// room's hand, players' held bets and results) is written to that JSON file after every change and
// on SIGTERM/SIGINT, and loaded from it at start when it exists (rooms still come from the seed).
// A room whose players held bets restarts betting of the same hand, so they get their bets back.
//
// Money: a bet is debited when it is placed (updateBet/submitBet replace the player's stored bets
// for the hand: the old stake is refunded and the new one debited, so a lower update refunds the
// difference). At the result a win pays the stake on the winning position times the table's
// number of positions (a bet covering n numbers pays stake x floor(positions / n)); it is credited
// at once, or held until takeBet in take-bet rooms.
'use strict';
const http = require('http');
const fs = require('fs');
const path = require('path');
const crypto = require('crypto');
const { Server } = require('socket.io');

const HOST = process.env.HOST || '127.0.0.1';
const API_PORT = 3038;
const SOCKET_PORT = 3039;
const LEN = {
    betting: Number(process.env.BETTING_SECONDS || 20),
    stopbetting: Number(process.env.STOP_SECONDS || 3),
    result: Number(process.env.RESULT_SECONDS || 10),
};
const NEXT = { betting: 'stopbetting', stopbetting: 'result', result: 'betting' };
const MANUAL_ROOM = 36;
const QR_PNG = fs.readFileSync(path.join(__dirname, 'qr.png'));

// ---------- state ----------
const seed = JSON.parse(fs.readFileSync(process.env.SEED_FILE || path.join(__dirname, 'seed.json'), 'utf8'));
const STATE_FILE = process.env.STATE_FILE || '';
const saved = STATE_FILE && fs.existsSync(STATE_FILE) ? JSON.parse(fs.readFileSync(STATE_FILE, 'utf8')) : null;
const users = (saved || seed).users.map(u => Object.assign(
    { availableRoomIds: [-1], isAccountBlock: false, isBetLock: false, referralCoins: 0 }, u));
const rooms = seed.rooms.map(r => Object.assign({}, seed.roomLimits, r));
const settings = Object.assign({}, (saved || seed).settings);
const tokens = new Map(saved ? saved.tokens : []);   // token -> userId
const cashRequests = saved ? saved.cashRequests : [];   // add-cash requests {id, userId, mobile, amount, via, transactionId, screenshotBytes, status}
const withdrawRequests = saved ? saved.withdrawRequests : [];
let handSeq = saved ? saved.handSeq : 1000;

// Numbers covered by the outside bet types (BetUtility.GetSpecialBetNumber).
const range = (a, b) => Array.from({ length: b - a + 1 }, (_, i) => String(a + i));
const OUTSIDE = {
    1: range(1, 18).map(n => String(n * 2)), 2: range(1, 18).map(n => String(n * 2 - 1)),
    5: range(1, 18), 6: range(19, 36), 7: range(1, 12), 8: range(13, 24), 9: range(25, 36),
    13: '1 3 5 7 9 12 14 16 18 19 21 23 25 27 30 32 34 36'.split(' '),
    14: '2 4 6 8 10 11 13 15 17 20 22 24 26 28 29 31 33 35'.split(' '),
    15: range(0, 11).map(i => String(1 + 3 * i)), 16: range(0, 11).map(i => String(2 + 3 * i)),
    17: range(0, 11).map(i => String(3 + 3 * i)),
    // Colour bets of the 10-number tables (invented: 1,4,7,10 red, 2,5,8 green, 3,6,9 purple).
    31: ['1', '4', '7', '10'], 32: ['2', '5', '8'], 33: ['3', '6', '9'],
};

// Result positions per table: roulette 1..37 (37 is zero; American 38 is double zero), Andar Bahar
// "18" (Andar) / "19" (Bahar) like its bet types, the other tables 1..10.
function positionsOf(room) {
    const t = room.gameType;
    if (t === 4) return range(1, 38);
    if ([6, 7, 9, 10, MANUAL_ROOM].includes(t)) return range(1, 37);
    if (t === 11) return ['18', '19'];
    return range(1, 10);
}

const roomState = new Map();    // roomId -> {room, state, endsAt, handId, gameId, openCard, match, results, players}
for (const room of rooms) {
    roomState.set(room.roulleteRoomId, { room, state: '', endsAt: 0, handId: '', gameId: '', openCard: 0,
        match: null, results: [], players: new Map() });
}
for (const r of saved ? saved.rooms : []) {
    const rs = roomState.get(r.roomId);
    if (rs) Object.assign(rs, { handId: r.handId, gameId: r.gameId, results: r.results, players: new Map(Object.entries(r.players)) });
}

// Writes the state file at the end of the current tick (once however many changes were made).
let saveQueued = false;
function saveState() {
    if (!STATE_FILE || saveQueued) return;
    saveQueued = true;
    setImmediate(writeState);
}

function writeState() {
    saveQueued = false;
    if (!STATE_FILE) return;
    const state = { users, tokens: [...tokens], cashRequests, withdrawRequests, settings, handSeq,
        rooms: [...roomState.values()].map(rs => ({ roomId: rs.room.roulleteRoomId, handId: rs.handId, gameId: rs.gameId,
            results: rs.results, players: Object.fromEntries(rs.players) })) };
    fs.writeFileSync(STATE_FILE + '.tmp', JSON.stringify(state));
    fs.renameSync(STATE_FILE + '.tmp', STATE_FILE);
}

function playerInRoom(rs, userId) {
    let pr = rs.players.get(userId);
    if (!pr) {
        pr = { inRoom: false, bets: null, stake: 0, prevBets: null, prevTotal: 0, history: [], lastWin: 0,
            lastGameId: '', pendingWin: 0, winGameId: '', results: [] };
        rs.players.set(userId, pr);
    }
    return pr;
}

const findUser = id => users.find(u => u.userId === id);
const userOfToken = t => (t && tokens.has(String(t))) ? findUser(tokens.get(String(t))) : null;
const randInt = (a, b) => a + crypto.randomInt(b - a + 1);

function playerView(u) {
    return { playerId: u.userId, userId: u.userId, userName: u.userName, mobile: u.mobile,
        totalWallet: u.totalWallet, referralCoins: u.referralCoins, referralCode: u.referralCode,
        createdBy: u.createdBy, isAccountBlock: u.isAccountBlock, isBetLock: u.isBetLock,
        availableRoomIds: u.availableRoomIds };
}

function settingsView(base) {
    const s = Object.assign({}, settings);
    if (s.qr_image_url.startsWith('/')) s.qr_image_url = base + s.qr_image_url;
    return s;
}

function roomView(r) {
    return { roulleteRoomId: r.roulleteRoomId, roomName: r.roomName, gameType: r.gameType, subType: r.subType,
        isActive: r.isActive, isTakeBet: r.isTakeBet, max_bet_on_single_number: r.max_bet_on_single_number,
        max_bet_on_outer_number: r.max_bet_on_outer_number, min_bet_on_outer: r.min_bet_on_outer };
}

// ---------- bets ----------
// A bet map (the client's bet payload) as a list of {amount, numbers}: "<type>": [{"<pos>": amt}] or
// [{"<amt>": [n1, n2]}], or "<type>": amt for an outside bet (only type "0" in simple tables).
function betItems(bets) {
    const items = [];
    for (const [type, v] of Object.entries(bets || {})) {
        if (typeof v === 'number') {
            items.push({ amount: v, numbers: OUTSIDE[type] || [type] });
            continue;
        }
        for (const o of [].concat(v)) {
            for (const [k, x] of Object.entries(o || {})) {
                if (Array.isArray(x)) items.push({ amount: Number(k), numbers: x.map(String) });
                else items.push({ amount: Number(x), numbers: k.split('_') });
            }
        }
    }
    return items;
}

function stakeOf(bets) {
    const items = betItems(bets);
    if (items.some(i => !Number.isFinite(i.amount) || i.amount < 0)) return NaN;
    return items.reduce((s, i) => s + i.amount, 0);
}

function payout(bets, number, positions) {
    return betItems(bets).reduce((s, i) =>
        s + (i.numbers.includes(number) ? i.amount * Math.floor(positions / i.numbers.length) : 0), 0);
}

// Andar Bahar: from a 52-card deck less the open card (cards named by rank "1".."13", suits not
// told apart), cards go to Andar first, then Bahar, in turn, until one of the open card's rank
// turns up; its side wins ("18" Andar, "19" Bahar, like the bet types).
function dealAndarBahar(openCard) {
    const deck = [];
    for (let rank = 1; rank <= 13; rank++) deck.push(rank, rank, rank, rank);
    deck.splice(deck.indexOf(openCard), 1);
    const andar = [];
    const bahar = [];
    for (let i = 0; ; i++) {
        const card = deck.splice(crypto.randomInt(deck.length), 1)[0];
        (i % 2 === 0 ? andar : bahar).push(String(card));
        if (card === openCard) {
            return { number: i % 2 === 0 ? '18' : '19', andarBahar: { andar, bahar, openCard: String(openCard) } };
        }
    }
}

// Draws the result of a hand and settles every player's bets in that room.
function playHand(rs, onlyUserId) {
    const room = rs.room;
    const positions = positionsOf(room);
    let number = positions[crypto.randomInt(positions.length)];
    let andarBahar = null;
    if (room.gameType === 11) ({ number, andarBahar } = dealAndarBahar(rs.openCard));
    rs.match = { number, bonusX: 1, andarBahar };
    const entry = { number, bonus: 1, gameId: rs.gameId };
    rs.results.unshift(entry);
    rs.results.length = Math.min(rs.results.length, 50);
    for (const [userId, pr] of rs.players) {
        if (onlyUserId && userId !== onlyUserId) continue;
        pr.lastGameId = rs.gameId;
        pr.lastWin = 0;
        if (!pr.stake) continue;
        const u = findUser(userId);
        const win = payout(pr.bets, number, positions.length);
        if (room.isTakeBet && win > 0) {
            pr.pendingWin += win;
            pr.winGameId = rs.gameId;
        } else {
            u.totalWallet += win;
        }
        pr.lastWin = win;
        pr.history.push({ winAmount: win, lossAmount: Math.max(0, pr.stake - win), winningNumber: Number(number),
            playBetAmount: pr.stake, timestamp: new Date().toISOString() });
        if (pr.history.length > 10) pr.history.shift();
        pr.prevBets = pr.bets;
        pr.prevTotal = pr.stake;
        pr.bets = null;
        pr.stake = 0;
    }
    return entry;
}

// Whole seconds left, rounded down so a joining client's countdown closes betting no later than the server does.
function remaining(rs) {
    return Math.max(0, Math.floor((rs.endsAt - Date.now()) / 1000));
}

function tableMessage(rs, remainingTime, totalTime) {
    const room = rs.room;
    return {
        roulleteRoomId: room.roulleteRoomId, success: 1, message: '',
        data: {
            roomDetails: { gameId: rs.gameId, roulleteRoomId: room.roulleteRoomId, handId: rs.handId, gameType: room.gameType },
            gameState: { state: rs.state },
            extraData: { number: rs.state === 'betting' ? 0 : rs.openCard },
            time: { remainingTime, totalTime },
            matchResult: rs.state === 'result' ? rs.match : null,
        },
    };
}

// What the server holds for a player in a room (the client's playerObj). While the client
// restores the stored bets with a balance, which is during betting and in take-bet rooms at any
// time, it subtracts bet.totalBet itself as long as the remaining time it was sent is above
// betLockTime (0) (BetHandller.ShowLastBet), so the wallet is then sent without the held stake
// taken off; otherwise it is the real balance.
function playerObj(rs, u, pr, remainingTime) {
    const room = rs.room;
    const pending = room.isTakeBet && pr.pendingWin > 0;
    const addStake = (rs.state === 'betting' || room.isTakeBet) && remainingTime > 0;
    const obj = {
        roulleteRoomId: room.roulleteRoomId,
        storedTotalBet: pr.stake,
        previousBets: pr.prevBets,
        previousBetTotal: pr.prevTotal,
        historyOfBets: pr.history,
        gameId: pending ? pr.winGameId : rs.gameId,
        handId: rs.handId,
        wallet: { totalWallet: addStake ? u.totalWallet + pr.stake : u.totalWallet },
        winAmount: room.isTakeBet ? pr.pendingWin : (pr.lastGameId === rs.gameId ? pr.lastWin : 0),
        bet: { totalBet: pr.stake },
        storedBets: pr.bets || {},
    };
    if (room.roulleteRoomId === MANUAL_ROOM) obj.manualHistoryLimit = 20;
    return obj;
}

// ---------- timed rounds ----------
function socketsInRoom(roomId) {
    const ids = io.sockets.adapter.rooms.get('room:' + roomId) || new Set();
    return [...ids].map(id => io.sockets.sockets.get(id)).filter(Boolean);
}

// sameHand: betting starts again for the hand the room already has (after a restart with held bets).
function startState(rs, state, sameHand) {
    rs.state = state;
    rs.endsAt = Date.now() + LEN[state] * 1000;
    if (state === 'betting') {
        if (!sameHand) {
            rs.handId = String(++handSeq);
            rs.gameId = rs.handId;
        }
        rs.match = null;
        rs.openCard = 0;
    }
    if (state === 'stopbetting' && rs.room.gameType === 11) rs.openCard = randInt(1, 13);
    if (state === 'result') playHand(rs);
    saveState();
    const msg = tableMessage(rs, LEN[state], LEN[state]);
    for (const s of socketsInRoom(rs.room.roulleteRoomId)) {
        const u = socketUser(s);
        // The stopbetting message carries what the server holds for each player (data.playerObj,
        // handled before the state): the client clears its bet total there unless it shows stored bets.
        if (state === 'stopbetting' && u) s.emit('tableMessage', withPlayerObj(msg, rs, u));
        else s.emit('tableMessage', msg);
        if (state === 'result' && u) s.emit('playerObj', playerObj(rs, u, playerInRoom(rs, u.userId), LEN[state]));
    }
    setTimeout(() => startState(rs, NEXT[state]), LEN[state] * 1000);
}

// ---------- HTTP API ----------
function parseMultipart(buf, contentType) {
    const m = /boundary=(?:"([^"]+)"|([^;]+))/i.exec(contentType);
    const fields = {};
    if (!m) return fields;
    const delim = Buffer.from('--' + (m[1] || m[2]).trim());
    let pos = buf.indexOf(delim);
    while (pos >= 0) {
        const next = buf.indexOf(delim, pos + delim.length);
        if (next < 0) break;
        const part = buf.subarray(pos + delim.length + 2, next - 2);   // drop the CRLFs around the part
        const sep = part.indexOf('\r\n\r\n');
        if (sep >= 0) {
            const head = part.subarray(0, sep).toString();
            const name = /;\s*name="?([^";\r\n]*)"?/i.exec(head);
            const file = /;\s*filename="?([^";\r\n]*)"?/i.exec(head);
            const body = part.subarray(sep + 4);
            if (name) fields[name[1]] = file ? { filename: file[1], data: body } : body.toString();
        }
        pos = next;
    }
    return fields;
}

const ok = (message, extra) => Object.assign({ success: 1, message }, extra);
const fail = message => ({ success: 0, message });

function pushUser(u) {
    for (const s of io.sockets.sockets.values()) {
        if (socketUser(s) === u) s.emit('update-event', { type: 'user', data: playerView(u) });
    }
}

const api = {
    '/auth/login': (b, _u, req) => {
        const name = String(b.userName || b.mobile || '');
        const u = users.find(x => x.userName === name || x.mobile === name);
        if (!u) return fail('User not found');
        if (u.password !== String(b.password)) return fail('Invalid password');
        const token = crypto.randomBytes(24).toString('hex');
        tokens.set(token, u.userId);
        return ok('Login successful', { token, data: playerView(u) });
    },
    '/auth/signup': b => {
        const mobile = String(b.mobile || '').trim();
        if (!mobile || !b.password) return fail('Mobile number and password are required');
        if (users.some(x => x.mobile === mobile || x.userName === mobile)) return fail('Mobile number already registered');
        if (String(b.password) !== String(b.confirmPassword)) return fail('Passwords do not match');
        const id = String(1001 + users.length);
        users.push({ userId: id, userName: mobile, mobile, password: String(b.password), createdBy: 'Self',
            totalWallet: 0, referralCoins: 0, referralCode: 'REF' + id, availableRoomIds: [-1],
            isAccountBlock: false, isBetLock: false });
        return ok('Sign up successfull. Please login');
    },
    '/auth/logout': (b, u, req) => {
        tokens.delete(String(req.headers.token));
        return ok('Logout successful');
    },
    '/auth/changePassword': (b, u) => {
        if (String(b.oldPassword) !== u.password) return fail('Old password is incorrect');
        if (!b.newPassword || String(b.newPassword) !== String(b.confirmPassword)) return fail('Passwords do not match');
        u.password = String(b.newPassword);
        return ok('Password changed successfully');
    },
    '/auth/getUserDetails': (b, u) => ok('', { data: playerView(u) }),
    '/auth/inviteUsers': (b, u, req) => ok('', { data: { link: `http://${req.headers.host}/invite?code=` } }),
    '/game/getRoomsDetails': () => ok('', { data: rooms.map(roomView) }),
    '/game/getSetting': (b, u, req) => ok('', { data: settingsView(`http://${req.headers.host}`) }),
    '/game/getGameResults': b => {
        const rs = roomState.get(Number(b.roomId));
        return rs ? ok('', { data: rs.results.slice(0, 20) }) : fail('Room not found');
    },
    '/game/getGameHistory': (b, u) => {
        const rs = roomState.get(Number(b.roomId));
        if (!rs) return fail('Room not found');
        const list = rs.room.roulleteRoomId === MANUAL_ROOM ? playerInRoom(rs, u.userId).results : rs.results;
        return ok('', { data: list.slice(0, Number(b.limit) > 0 ? Number(b.limit) : 20) });
    },
    '/game/takeBet': (b, u) => takeBet(u, b),
    '/user/addCashRequest': (b, u) => {
        const amount = parseFloat(b.amount);
        if (!(amount > 0)) return fail('Invalid amount');
        const shot = b.screenshot && b.screenshot.data;
        cashRequests.push({ id: cashRequests.length + 1, userId: u.userId, mobile: u.mobile, amount,
            via: String(b.via ?? ''), transactionId: String(b.transactionId ?? ''),
            screenshotBytes: shot ? shot.length : 0,
            screenshotIsPng: !!shot && shot.subarray(0, 8).equals(QR_PNG.subarray(0, 8)), status: 'pending' });
        return ok('Add cash request sent');
    },
    '/user/addWithdrawCashRequest': (b, u) => {
        const amount = parseFloat(b.amount);
        if (!(amount > 0)) return fail('Invalid amount');
        if (amount > u.totalWallet) return fail('Insufficient balance');
        u.totalWallet -= amount;
        const { amount: _a, ...details } = b;
        withdrawRequests.push({ id: withdrawRequests.length + 1, userId: u.userId, mobile: u.mobile, amount, details, status: 'pending' });
        return ok('Withdraw request sent');
    },
    '/user/claimedReferralAmount': (b, u) => {
        if (!(u.referralCoins > 0)) return fail('No referral points');
        u.totalWallet += u.referralCoins;
        u.referralCoins = 0;
        return ok('Referral amount claimed');
    },
    // Test-only admin paths (no token).
    '/admin/approveAddCash': b => {
        const u = users.find(x => x.mobile === String(b.mobile));
        if (!u) return fail('User not found');
        const pending = cashRequests.filter(r => r.userId === u.userId && r.status === 'pending');
        for (const r of pending) {
            r.status = 'approved';
            u.totalWallet += r.amount;
        }
        pushUser(u);
        return ok(`Approved ${pending.length} request(s)`, { data: playerView(u) });
    },
    '/admin/updateUser': b => {
        const u = users.find(x => x.mobile === String(b.mobile));
        if (!u) return fail('User not found');
        for (const k of ['totalWallet', 'referralCoins', 'isAccountBlock', 'isBetLock', 'availableRoomIds', 'createdBy', 'password']) {
            if (k in b) u[k] = b[k];
        }
        pushUser(u);
        return ok('User updated', { data: playerView(u) });
    },
    '/admin/updateSettings': (b, _u, req) => {
        Object.assign(settings, b);
        const data = settingsView(`http://${req.headers.host}`);
        io.emit('update-event', { type: 'settings', data });
        return ok('Settings updated', { data });
    },
    // The server has lost these sockets' sessions: they leave their rooms and are told to log in again.
    '/admin/loginAgain': b => {
        const u = users.find(x => x.mobile === String(b.mobile));
        if (!u) return fail('User not found');
        for (const s of io.sockets.sockets.values()) {
            if (socketUser(s) !== u) continue;
            s.data.loggedIn = false;
            for (const r of s.rooms) if (r.startsWith('room:')) s.leave(r);
            s.emit('joinGameRes', fail('Please Login again'));
        }
        return ok('Sessions dropped');
    },
    '/admin/state': () => ok('', { data: {
        users, cashRequests, withdrawRequests, tokens: tokens.size,
        sockets: [...io.sockets.sockets.values()].map(s => String(s.handshake.query.playerId)),
        socketSessions: [...io.sockets.sockets.values()].map(s => ({ playerId: String(s.handshake.query.playerId),
            platform: String(s.handshake.query.platform), loggedIn: !!s.data.loggedIn,
            rooms: [...s.rooms].filter(r => r.startsWith('room:')) })),
        rooms: [...roomState.values()].map(rs => ({ roomId: rs.room.roulleteRoomId, state: rs.state,
            remainingTime: remaining(rs), handId: rs.handId, gameId: rs.gameId, match: rs.match,
            players: Object.fromEntries([...rs.players].map(([id, p]) => [id,
                { inRoom: p.inRoom, bets: p.bets, stake: p.stake, totalBetAmount: p.totalBetAmount, lastWin: p.lastWin, pendingWin: p.pendingWin }])) })),
    } }),
};
api['/auth/inviteUsers/'] = api['/auth/inviteUsers'];
const PUBLIC = ['/auth/login', '/auth/signup'];

const apiServer = http.createServer((req, res) => {
    const chunks = [];
    req.on('data', c => chunks.push(c));
    req.on('end', () => {
        const url = new URL(req.url, 'http://' + (req.headers.host || HOST));
        const send = (code, type, body) => {
            res.writeHead(code, { 'Content-Type': type });
            res.end(body);
        };
        if (url.pathname === '/static/qr.png') return send(200, 'image/png', QR_PNG);
        const handler = api[url.pathname];
        if (!handler) return send(404, 'application/json', JSON.stringify(fail('Not found')));
        let body = {};
        const buf = Buffer.concat(chunks);
        const type = req.headers['content-type'] || '';
        try {
            if (type.startsWith('multipart/form-data')) body = parseMultipart(buf, type);
            else if (buf.length) body = JSON.parse(buf.toString('utf8'));
        } catch (e) {
            return send(200, 'application/json', JSON.stringify(fail('Invalid request body')));
        }
        const user = userOfToken(req.headers.token);
        let out;
        if (!PUBLIC.includes(url.pathname) && !url.pathname.startsWith('/admin/') && !user) out = fail('Invalid token');
        else out = handler(body || {}, user, req);
        saveState();
        send(200, 'application/json', JSON.stringify(out));
    });
});

// ---------- Socket.IO ----------
const socketHttp = http.createServer();
const io = new Server(socketHttp, { path: '/socket.io', serveClient: false });

function socketUser(socket) {
    return userOfToken(socket.handshake.query.token);
}

// A table message with the player's playerObj in its data: the client handles it after the room
// details and state and before the round's branches, so a late join's result and a resume's first
// countdown tick find the wallet already stored.
function withPlayerObj(msg, rs, u) {
    return Object.assign({}, msg, { data: Object.assign({ playerObj: playerObj(rs, u, playerInRoom(rs, u.userId), msg.data.time.remainingTime) }, msg.data) });
}

function sendRoomState(socket, rs, u) {
    if (rs.room.roulleteRoomId !== MANUAL_ROOM) socket.emit('tableMessage', withPlayerObj(tableMessage(rs, remaining(rs), LEN[rs.state]), rs, u));
    else socket.emit('playerObj', playerObj(rs, u, playerInRoom(rs, u.userId), 0));
}

function placeBet(u, p, event) {
    const rs = roomState.get(Number(p.roomId));
    if (!rs) return fail('Room not found');
    if (u.isAccountBlock || u.isBetLock) return fail('Your account is locked for betting, please contact your agent');
    const bets = p.bets || {};
    const stake = stakeOf(bets);
    if (!Number.isFinite(stake)) return fail('Invalid bet');
    const pr = playerInRoom(rs, u.userId);
    if (rs.state !== 'betting' && !(event === 'submitBetFinal' && rs.state === 'stopbetting')) {
        return fail('Betting time is over already');
    }
    if (stake > u.totalWallet + pr.stake) return fail('Insufficient balance');
    u.totalWallet += pr.stake - stake;
    pr.stake = stake;
    pr.bets = stake > 0 ? bets : null;
    pr.totalBetAmount = p.totalBetAmount;   // the client's own total, kept for the tests to read
    return ok('Bet placed', { data: { playerObj: { roulleteRoomId: rs.room.roulleteRoomId, handId: rs.handId,
        wallet: { totalWallet: u.totalWallet }, bet: { totalBet: stake } } } });
}

// Manual roulette: a submitted bet plays one hand for this player at once.
function playManual(socket, u, p) {
    const rs = roomState.get(MANUAL_ROOM);
    if (u.isAccountBlock || u.isBetLock) return fail('Your account is locked for betting, please contact your agent');
    const stake = stakeOf(p.bets || {});
    if (!Number.isFinite(stake)) return fail('Invalid bet');
    if (stake > u.totalWallet) return fail('Insufficient balance');
    const pr = playerInRoom(rs, u.userId);
    u.totalWallet -= stake;
    pr.stake = stake;
    pr.bets = stake > 0 ? p.bets : null;
    rs.handId = String(++handSeq);
    rs.gameId = rs.handId;
    rs.state = 'result';
    const entry = playHand(rs, u.userId);
    pr.results.unshift(entry);
    pr.results.length = Math.min(pr.results.length, 50);
    const msg = tableMessage(rs, LEN.result, LEN.result);
    const obj = playerObj(rs, u, pr, LEN.result);
    msg.data.playerObj = obj;
    msg.playerObj = obj;
    socket.emit('tableMessage', msg);
    return null;
}

function takeBet(u, p) {
    const rs = roomState.get(Number(p.roomId));
    if (!rs) return fail('Room not found');
    const pr = playerInRoom(rs, u.userId);
    if (pr.pendingWin > 0) {
        u.totalWallet += pr.pendingWin;
        pr.pendingWin = 0;
    } else if (rs.room.isTakeBet) {
        return fail('No winning amount to take');
    }
    // Outside take-bet rooms a win was credited at the result; takeBet only confirms the balance.
    return ok('Winning amount taken', { data: { playerobj: { wallet: { totalWallet: u.totalWallet } } } });
}

io.on('connection', socket => {
    const on = (event, fn) => socket.on(event, raw => {
        try {
            const p = typeof raw === 'string' ? JSON.parse(raw) : (raw || {});
            fn(p, socketUser(socket));
            saveState();
        } catch (e) {
            console.error(`socket ${event}:`, e);
        }
    });
    const joinCheck = (u, rs) => !u ? fail('Please Login again')
        : !rs ? fail('Room not found')
        : !rs.room.isActive ? fail('Room is not active')
        : !(u.availableRoomIds.includes(-1) || u.availableRoomIds.includes(rs.room.roulleteRoomId)) ? fail('Room is not available')
        : null;

    on('login', (p, u) => {
        socket.data.loggedIn = !!u;
        socket.emit('loginRes', u ? ok('Login successful') : fail('Please Login again'));
    });
    on('reJoinGame', (p, u) => {
        const rs = roomState.get(Number(p.roomId));
        const err = joinCheck(u, rs) || (playerInRoom(rs, u.userId).inRoom ? null : fail('Not in room'));
        if (err) return socket.emit('reJoinGameRes', err);
        socket.join('room:' + rs.room.roulleteRoomId);
        socket.emit('reJoinGameRes', ok('Rejoined'));
        sendRoomState(socket, rs, u);
    });
    on('joinGame', (p, u) => {
        const rs = roomState.get(Number(p.roomId));
        const err = joinCheck(u, rs);
        if (err) return socket.emit('joinGameRes', err);
        playerInRoom(rs, u.userId).inRoom = true;
        socket.join('room:' + rs.room.roulleteRoomId);
        socket.emit('joinGameRes', ok('Joined'));
        sendRoomState(socket, rs, u);
    });
    on('leaveRoom', (p, u) => {
        const rs = roomState.get(Number(p.roomId));
        if (rs && u) playerInRoom(rs, u.userId).inRoom = false;
        if (rs) socket.leave('room:' + rs.room.roulleteRoomId);
        socket.emit('leaveRoomRes', ok('Left room'));
    });
    for (const [event, answer] of [['updateBet', 'updateBetRes'], ['submitBet', 'submitBetRes'], ['submitBetFinal', 'submitBetRes']]) {
        on(event, (p, u) => socket.emit(answer, u ? placeBet(u, p, event) : fail('Please Login again')));
    }
    on('submitManualBet', (p, u) => {
        const err = u ? playManual(socket, u, p) : fail('Please Login again');
        if (err) socket.emit('submitBetRes', err);
    });
    on('takeBet', (p, u) => socket.emit('takeBetRes', u ? takeBet(u, p) : fail('Please Login again')));
    on('cancelBet', (p, u) => {
        // Removes the bets on one position (a straight spot, or an outside type) and refunds them.
        const rs = roomState.get(Number(p.roomId));
        const pr = rs && u && playerInRoom(rs, u.userId);
        if (!pr || !pr.bets || rs.state !== 'betting') return socket.emit('cancelBetRes', fail('No bet to cancel'));
        const pos = String(p.betNumber);
        const bets = {};
        for (const [type, v] of Object.entries(pr.bets)) {
            if (type === pos) continue;
            bets[type] = typeof v === 'number' ? v
                : [].concat(v).map(o => Object.fromEntries(Object.entries(o).filter(([k]) => k !== pos)))
                    .filter(o => Object.keys(o).length);
        }
        const stake = stakeOf(bets);
        u.totalWallet += pr.stake - stake;
        pr.stake = stake;
        pr.bets = stake > 0 ? bets : null;
        socket.emit('cancelBetRes', ok('Bet cancelled', { data: { wallet: { totalWallet: u.totalWallet }, bet: { totalBet: stake } } }));
    });
});

// ---------- start ----------
apiServer.listen(API_PORT, HOST, () => {
    socketHttp.listen(SOCKET_PORT, HOST, () => {
        for (const rs of roomState.values()) {
            if (rs.room.isActive && rs.room.roulleteRoomId !== MANUAL_ROOM) {
                startState(rs, 'betting', [...rs.players.values()].some(pr => pr.stake > 0));
            }
        }
        console.log(`server stand-in ready: api http://${HOST}:${API_PORT} socket http://${HOST}:${SOCKET_PORT}/socket.io/`);
    });
});

// Stop: save the state, close the servers (clients see the socket drop) and exit at once.
for (const signal of ['SIGTERM', 'SIGINT']) {
    process.on(signal, () => {
        writeState();
        io.close();
        apiServer.close();
        apiServer.closeAllConnections();
        process.exit(0);
    });
}
