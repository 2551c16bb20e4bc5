# Stand-in for SQL Server: answers SqlClient over TDS on 127.0.0.1:1433 and runs its SQL on sqlite3.
import socketserver, sqlite3, struct, sys

db = sqlite3.connect(':memory:', isolation_level=None)
db.executescript(open(sys.argv[1]).read().replace('IDENTITY', 'AUTOINCREMENT'))
COLLATION = bytes.fromhex('0904d00034')


def text(s):
    return s.encode('utf-16le')


def token(kind, body):
    return bytes([kind]) + struct.pack('<H', len(body)) + body


def done(status, count=0):
    return struct.pack('<BHHQ', 0xFD, status, 0, count)


PRELOGIN = bytes.fromhex('00000b00060100110001ff') + bytes(6) + b'\2'
LOGIN = (token(0xE3, b'\7\5' + COLLATION + b'\0')
         + token(0xAD, b'\1' + bytes.fromhex('74000004') + b'\3' + text('tds') + bytes(4)) + done(0))


def run(sql, params):
    try:
        cursor = db.execute(sql, params)
    except sqlite3.Error as e:
        message = str(e)
        return token(0xAA, struct.pack('<iBBH', 50000, 1, 16, len(message)) + text(message) + bytes(6)) + done(2)
    if not cursor.description:
        return done(0x10, cursor.rowcount)
    reply = b'\x81' + struct.pack('<H', len(cursor.description))
    for column in cursor.description:
        reply += struct.pack('<IHBH', 0, 1, 0xE7, 8000) + COLLATION + bytes([len(column[0])]) + text(column[0])
    rows = cursor.fetchall()
    for row in rows:
        values = [text(str(value)) for value in row]
        reply += b'\xd1' + b''.join(struct.pack('<H', len(value)) + value for value in values)
    return reply + done(0x10, len(rows))


def rpc(data):
    # sp_executesql: the statement, its parameter list, then each parameter's name and value
    values, i = [], 6
    while i < len(data):
        name = data[i + 1:i + 1 + 2 * data[i]].decode('utf-16le')
        i += 2 + 2 * data[i]
        if data[i] == 0xE7:
            size = struct.unpack_from('<H', data, i + 8)[0]
            i += 10
            value = data[i:i + size].decode('utf-16le')
        else:
            size = data[i + 2]
            i += 3
            value = int.from_bytes(data[i:i + size], 'little', signed=True)
        values.append((name[1:], value))
        i += size
    return values[0][1], dict(values[2:])


class Connection(socketserver.StreamRequestHandler):
    def handle(self):
        while True:
            data, status = b'', 0
            while not status & 1:
                header = self.rfile.read(8)
                if len(header) < 8:
                    return
                kind, status, size = struct.unpack('>BBH', header[:4])
                data += self.rfile.read(size - 8)
            if kind == 0x12:
                reply = PRELOGIN
            elif kind == 0x10:
                reply = LOGIN
            else:
                data = data[struct.unpack('<I', data[:4])[0]:]
                reply = run(data.decode('utf-16le'), {}) if kind == 1 else run(*rpc(data))
            self.wfile.write(struct.pack('>BBHHBB', 4, 1, len(reply) + 8, 0, 1, 0) + reply)


socketserver.TCPServer.allow_reuse_address = True
socketserver.TCPServer(('127.0.0.1', 1433), Connection).serve_forever()
