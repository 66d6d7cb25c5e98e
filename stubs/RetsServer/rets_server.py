#!/usr/bin/env python3
"""RETS server stand-in for local runs and tests of the RETS Connector suite (not part of the product).

No real RETS server can be had here, so this small one answers what the suite's client
(RetsClient, RetsSimpleClient, TaskRunner and Criteria) sends, from the
files beside it: data/metadata.xml (STANDARD-XML metadata), data/listings.csv (32 made-up
listings of resource Property, classes RES and LND) and photos/*.jpg (made by make_photos.py).

Start:   python3 stubs/RetsServer/rets_server.py --port 6103      (--port 0 picks a free port)
Prints:  RETS stand-in listening on http://127.0.0.1:6103/rets/login   (flushed once listening)
Options: --user demo --password demo   credentials (these are the defaults)
         --auth both|basic|digest      schemes offered and accepted (default both: Digest
                                       RFC 2617 MD5/MD5-sess with qop=auth or without qop, and Basic)
         --max-rows N                  server row cap for Search (default 0: none)
         --timeout-seconds N           TimeoutSeconds given at Login (default 1800)
         --verbose                     log each request to stderr
Listens on 127.0.0.1 only.

Transactions: /rets/login, /rets/logout, /rets/getmetadata, /rets/search, /rets/getobject
(GET or form POST; parameter names are case-insensitive, as RetsRequest matches them).
Photo URLs handed out by GetObject Location=1: /rets/photos/<ListingID>/<n>.jpg (no login).
Every transaction needs HTTP authentication; all but Login also need the RETS-Session-ID
cookie set by Login (ReplyCode 20701 without it). RETS-UA-Authorization is accepted, not required.
Nothing is canned: searches are evaluated over the listing file, and a query the data does
not satisfy answers ReplyCode 20201.
"""
import argparse
import base64
import copy
import csv
import datetime
import hashlib
import hmac
import os
import re
import secrets
import sys
import time
import traceback
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qsl, urlsplit
from xml.sax.saxutils import escape, quoteattr

HERE = os.path.dirname(os.path.abspath(__file__))
OK = "Operation Successful"


class RetsError(Exception):
    def __init__(self, code, text):
        super().__init__(text)
        self.code, self.text = code, text


def rets_doc(code, text, body=""):
    # RetsData.RetsStatusCode reads ReplyCode/ReplyText from the RETS root element.
    head = '<?xml version="1.0" ?>\r\n<RETS ReplyCode="%d" ReplyText=%s' % (code, quoteattr(text))
    return head + (">\r\n" + body + "</RETS>\r\n" if body else " />\r\n")


# ---------------------------------------------------------------- metadata and data

NUMBER_TYPES = ("INT", "SMALL", "TINY", "LONG", "DECIMAL")


class Field:
    def __init__(self, el, lookups):
        t = lambda tag: (el.findtext(tag) or "").strip()
        self.system, self.standard, self.datatype = t("SystemName"), t("StandardName"), t("DataType").upper()
        interp = t("Interpretation").upper()
        # Same rule as Criteria.CriterionType: a lookup interpretation wins over DataType.
        self.multi = interp == "LOOKUPMULTI"
        self.lookup = lookups.get(t("LookupName")) if interp in ("LOOKUP", "LOOKUPMULTI") else None
        if self.lookup is not None:
            self.kind = "lookup"
        elif self.datatype in NUMBER_TYPES:
            self.kind = "number"
        else:
            self.kind = {"DATE": "date", "DATETIME": "datetime", "TIME": "time", "BOOLEAN": "bool"}.get(self.datatype, "text")

    def typed(self, raw):
        """Value used for comparisons; None for an empty value."""
        if raw == "":
            return None
        if self.kind == "number":
            return float(raw)
        if self.kind in ("date", "datetime", "time"):
            return parse_period(raw, self.kind)[0]
        if self.kind == "bool":
            return parse_bool(raw)
        if self.kind == "lookup":
            values = raw.split(",") if self.multi else [raw]
            if any(v not in self.lookup for v in values):
                raise ValueError("%s is not in lookup of %s" % (raw, self.system))
            return set(values)
        return raw.lower()

    def decoded(self, raw):
        if self.kind == "lookup" and raw:
            return ",".join(self.lookup[v] for v in raw.split(","))
        return raw


class Klass:
    def __init__(self, el, lookups):
        self.standard = el.findtext("StandardName") or el.findtext("ClassName")
        self.fields = [Field(f, lookups) for f in el.findall("METADATA-TABLE/Field")]
        self.rows = []

    def field(self, name, standard=False):
        for f in self.fields:
            if (f.standard if standard else f.system).lower() == name.lower():
                return f
        return None


class Repository:
    def __init__(self, folder):
        self.root = ET.parse(os.path.join(folder, "data", "metadata.xml")).getroot()
        system = self.root.find("METADATA-SYSTEM")
        self.version, self.date = system.get("Version"), system.get("Date")
        self.resources = {}
        for res in self.root.iter("Resource"):
            lookups = {lk.findtext("LookupName"): {lt.findtext("Value"): lt.findtext("LongValue")
                                                   for lt in lk.findall("METADATA-LOOKUP_TYPE/LookupType")}
                       for lk in res.findall("METADATA-LOOKUP/Lookup")}
            self.resources[res.findtext("ResourceID")] = {
                "key": res.findtext("KeyField"),
                "classes": {c.findtext("ClassName"): Klass(c, lookups) for c in res.findall("METADATA-CLASS/Class")},
                "objects": {o.findtext("ObjectType"): (o.findtext("MimeType"), o.findtext("ObjectCount"))
                            for o in res.findall("METADATA-OBJECT/Object")}}
        self.keys = {}   # (resource, key value) -> (row, row number)
        with open(os.path.join(folder, "data", "listings.csv"), newline="") as fh:
            for n, raw in enumerate(csv.DictReader(fh)):
                resource = self.resources["Property"]
                cls = resource["classes"][raw["Class"]]
                row = {f.system: raw.get(f.system) or "" for f in cls.fields}
                row["\0typed"] = {f.system: f.typed(row[f.system]) for f in cls.fields}  # fails loudly on bad data
                cls.rows.append(row)
                self.keys[("Property", row[resource["key"]])] = (row, n)
        self.photos = sorted(os.path.join(folder, "photos", p) for p in os.listdir(os.path.join(folder, "photos"))
                             if p.lower().endswith(".jpg"))

    @staticmethod
    def find(mapping, name, code, what):
        for k, v in mapping.items():
            if k.lower() == (name or "").lower():
                return k, v
        raise RetsError(code, "Unknown %s: %s" % (what, name))


def parse_bool(raw):
    low = raw.strip().lower()
    if low in ("1", "y", "yes", "true"):
        return True
    if low in ("0", "n", "no", "false"):
        return False
    raise ValueError("not a boolean: " + raw)


# ---------------------------------------------------------------- DMQL2

PERIOD = r"(?:\d{4}-\d{2}-\d{2}(?:T\d{2}:\d{2}(?::\d{2}(?:\.\d+)?)?Z?)?|\d{2}:\d{2}(?::\d{2}(?:\.\d+)?)?|TODAY|NOW)"
NUMBER = r"-?\d+(?:\.\d+)?"
RANGE = {kind: re.compile(r"^(%s)(?:-(%s)|([+-]))?$" % (p, p), re.I)
         for kind, p in (("number", NUMBER), ("date", PERIOD))}
DAY_END = datetime.timedelta(days=1, microseconds=-1)


def parse_period(text, kind):
    """(low, high) datetimes a DMQL2 period stands for in a field of this kind."""
    text = text.strip().upper().rstrip("Z")
    now = datetime.datetime.now()
    if text == "NOW":
        value, is_day = now, False
    elif text == "TODAY":
        value, is_day = datetime.datetime.combine(now.date(), datetime.time()), True
    elif "-" in text:
        value, is_day = datetime.datetime.fromisoformat(text), "T" not in text
    else:
        if kind != "time":
            raise ValueError("a time alone does not fit a %s field" % kind)
        return (datetime.datetime.combine(datetime.date(1900, 1, 1), datetime.time.fromisoformat(text)),) * 2
    if kind == "date":
        value = datetime.datetime.combine(value.date(), datetime.time())
        return value, value
    if kind == "time":
        value = datetime.datetime.combine(datetime.date(1900, 1, 1), value.time())
        return value, value
    return value, value + DAY_END if is_day else value


def split_outside_quotes(text, sep=","):
    items, cur, quoted = [], "", False
    for ch in text:
        if ch == '"':
            quoted = not quoted
        if ch == sep and not quoted:
            items.append(cur)
            cur = ""
        else:
            cur += ch
    if quoted:
        raise RetsError(20206, "Unbalanced quotes in: " + text)
    return items + [cur]


def unquote(item):
    item = item.strip()
    return item[1:-1] if len(item) > 1 and item[0] == item[-1] == '"' else item


def text_pattern(item):
    """Regex of a DMQL2 string: '*' and '?' are wildcards outside quotes (Criteria.cs writes "a b"* for START)."""
    out, quoted = "", False
    for ch in item.strip():
        if ch == '"':
            quoted = not quoted
        elif not quoted and ch == "*":
            out += ".*"
        elif not quoted and ch == "?":
            out += "."
        else:
            out += re.escape(ch)
    return re.compile(out + r"\Z", re.I | re.S)


class Dmql:
    """DMQL2 as Criteria.DMQL2 and TaskStep.QueriesString build it:
    (F=v) criteria; ',' AND, '|' OR, '~' NOT, parentheses group; AND binds tighter than OR."""

    def __init__(self, text, cls, standard):
        self.s, self.i, self.cls, self.standard = text, 0, cls, standard

    def parse(self):
        node = self.or_expr()
        if self.peek() is not None:
            raise RetsError(20206, "Unexpected text at position %d: %s" % (self.i + 1, self.s[self.i:]))
        return node

    def peek(self):
        while self.i < len(self.s) and self.s[self.i].isspace():
            self.i += 1
        return self.s[self.i] if self.i < len(self.s) else None

    def expect(self, ch):
        if self.peek() != ch:
            raise RetsError(20206, "Expected '%s' at position %d of the query" % (ch, self.i + 1))
        self.i += 1

    def or_expr(self):
        terms = [self.and_expr()]
        while self.peek() == "|":
            self.i += 1
            terms.append(self.and_expr())
        return terms[0] if len(terms) == 1 else (lambda row: any(t(row) for t in terms))

    def and_expr(self):
        terms = [self.not_expr()]
        while self.peek() == ",":
            self.i += 1
            terms.append(self.not_expr())
        return terms[0] if len(terms) == 1 else (lambda row: all(t(row) for t in terms))

    def not_expr(self):
        if self.peek() == "~":
            self.i += 1
            inner = self.not_expr()
            return lambda row: not inner(row)
        self.expect("(")
        m = re.compile(r'\s*([^\s=()|,~"]+)\s*=').match(self.s, self.i)
        if m is None:
            node = self.or_expr()
        else:
            self.i, start, quoted = m.end(), m.end(), False
            while self.i < len(self.s) and (quoted or self.s[self.i] != ")"):
                quoted ^= self.s[self.i] == '"'
                self.i += 1
            node = self.criterion(m.group(1), self.s[start:self.i].strip())
        self.expect(")")
        return node

    def criterion(self, name, text):
        f = self.cls.field(name, self.standard)
        if f is None:
            raise RetsError(20200, "Unknown query field: " + name)
        if text == "":
            raise RetsError(20206, "Missing value for " + name)
        get = lambda row: row["\0typed"][f.system]
        if f.kind == "lookup":
            return self.lookup_criterion(f, text, get)
        tests = [self.item_test(f, item.strip(), name) for item in split_outside_quotes(text)]
        return lambda row: any(t(get(row)) for t in tests)

    def lookup_criterion(self, f, text, get):
        # '|' any, '+' all, '~' none; Criteria.DMQL2 writes '*' for ALL, taken the same as '+'.
        mode = text[0] if text[0] in "|+*~" else "|"
        wanted = set()
        for item in split_outside_quotes(text[1:] if text[0] in "|+*~" else text):
            value = unquote(item)
            if value.upper() == ".EMPTY.":
                return lambda row: (get(row) is None) != (mode == "~")
            if value.upper() == ".ANY.":
                return lambda row: (get(row) is not None) != (mode == "~")
            if value not in f.lookup:
                raise RetsError(20206, "%s is not a value of lookup field %s" % (value, f.system))
            wanted.add(value)
        if mode in "+*":
            return lambda row: wanted <= (get(row) or set())
        if mode == "~":
            return lambda row: not (wanted & (get(row) or set()))
        return lambda row: bool(wanted & (get(row) or set()))

    def item_test(self, f, item, name):
        special = item.upper()
        if special == ".EMPTY.":
            return lambda v: v is None
        if special == ".ANY.":
            return lambda v: v is not None
        try:
            if f.kind == "text":
                pattern = text_pattern(item)
                return lambda v: v is not None and pattern.match(v) is not None
            if f.kind == "bool":
                want = parse_bool(unquote(item))
                return lambda v: v is want
            m = RANGE["number" if f.kind == "number" else "date"].match(item)
            if m is None:
                raise ValueError(item)
            if f.kind == "number":
                lo = hi = float(m.group(1))
                if m.group(2):
                    hi = float(m.group(2))
            else:
                lo, hi = parse_period(m.group(1), f.kind)
                if m.group(2):
                    hi = parse_period(m.group(2), f.kind)[1]
        except ValueError as e:
            raise RetsError(20206, "Invalid value for %s (%s): %s" % (name, f.datatype, e))
        if m.group(3) == "+":
            return lambda v: v is not None and v >= lo
        if m.group(3) == "-":
            return lambda v: v is not None and v <= hi
        return lambda v: v is not None and lo <= v <= hi


# ---------------------------------------------------------------- transactions

class Rets:
    def __init__(self, repo, args):
        self.repo, self.args = repo, args
        self.auth = Auth(args.user, args.password, args.auth)
        self.sessions = {}   # RETS-Session-ID -> login time

    def login(self, req, version):
        sid = secrets.token_hex(16)
        self.sessions[sid] = time.time()
        base = req.base_url()
        # RetsClient.LogIn reads key=value lines of RETS-RESPONSE. For RETS/1.8 every key outside
        # Info/User/MemberName/Broker/Metadata* is taken as a transaction, so TimeoutSeconds goes
        # into an Info line there.
        timeout = ("Info=TimeoutSeconds;Int;%d" if version == "RETS/1.8" else "TimeoutSeconds=%d") % self.args.timeout_seconds
        lines = ["MemberName=Stand-in User", "User=%s,0,IDX,%s" % (self.args.user, self.args.user),
                 "Broker=STANDIN,1", "MetadataVersion=" + self.repo.version, "MetadataTimestamp=" + self.repo.date,
                 "MinMetadataTimestamp=" + self.repo.date, timeout]
        lines += ["%s=%s/rets/%s" % (name, base, name.lower()) for name in ("Login", "Logout", "Search", "GetMetadata", "GetObject")]
        body = "<RETS-RESPONSE>\r\n" + "\r\n".join(escape(l) for l in lines) + "\r\n</RETS-RESPONSE>\r\n"
        return 200, rets_doc(0, OK, body), "text/xml", [("Set-Cookie", "RETS-Session-ID=%s; Path=/" % sid)]

    def logout(self, req, sid):
        started = self.sessions.pop(sid)
        body = "<RETS-RESPONSE>\r\nConnectTime=%d\r\nSignOffMessage=Goodbye\r\n</RETS-RESPONSE>\r\n" % (time.time() - started)
        return 200, rets_doc(0, OK, body), "text/xml", []

    # -- GetMetadata: Type=METADATA-x, ID=0|*|Resource[:Class|:Lookup][:*], Format=STANDARD-XML|COMPACT
    def getmetadata(self, p):
        mtype = p.get("type", "").upper()
        fmt = p.get("format", "COMPACT").split(":")[0].upper()
        ident = p.get("id", "0") or "0"
        if fmt not in ("COMPACT", "STANDARD-XML"):
            raise RetsError(20514, "Requested DTD version unavailable: " + fmt)
        if mtype not in ("METADATA-SYSTEM", "METADATA-RESOURCE", "METADATA-CLASS", "METADATA-TABLE",
                         "METADATA-OBJECT", "METADATA-LOOKUP", "METADATA-LOOKUP_TYPE"):
            raise RetsError(20501, "Invalid Type: " + mtype)
        parts, deep = ident.split(":"), ident.endswith("*")
        found = []
        for el in self.repo.root.iter(mtype):
            path = [v for v in (el.get("Resource"), el.get("Class") or el.get("Lookup")) if v]
            if all(p_ in ("*", "0") or (i < len(path) and path[i] == p_) for i, p_ in enumerate(parts)):
                found.append(el)
        if not found:
            raise RetsError(20502, "Invalid Identifier: " + ident)
        if fmt == "STANDARD-XML":
            out = []
            for el in found:
                el = copy.deepcopy(el)
                if not deep:  # only this level: drop the METADATA-* below it
                    for parent in list(el.iter()):
                        for child in list(parent):
                            if child.tag.startswith("METADATA-"):
                                parent.remove(child)
                out.append(ET.tostring(el, encoding="unicode").strip())
            return 200, rets_doc(0, OK, "<METADATA>\r\n" + "\r\n".join(out) + "\r\n</METADATA>\r\n"), "text/xml", []
        out = []
        for el in found:
            self.compact_metadata(el, deep, out)
        return 200, rets_doc(0, OK, "".join(out)), "text/xml", []

    def compact_metadata(self, el, deep, out):
        attrs = "".join(" %s=%s" % (k, quoteattr(v)) for k, v in el.attrib.items())
        out.append("<%s%s>\r\n" % (el.tag, attrs))
        subs = []
        if el.tag == "METADATA-SYSTEM":
            system = el.find("SYSTEM")
            out.append("<SYSTEM%s />\r\n" % "".join(" %s=%s" % (k, quoteattr(v)) for k, v in system.attrib.items()))
            out.append("<COMMENTS>%s</COMMENTS>\r\n" % escape(system.findtext("Comments") or ""))
            subs = [c for c in system if c.tag.startswith("METADATA-")]
        else:
            items = list(el)
            columns = []
            for item in items:
                columns += [c.tag for c in item if not c.tag.startswith("METADATA-") and c.tag not in columns]
            out.append("<COLUMNS>\t%s\t</COLUMNS>\r\n" % "\t".join(columns))
            for item in items:
                values = [escape((item.findtext(c) or "").replace("\t", " ")) for c in columns]
                out.append("<DATA>\t%s\t</DATA>\r\n" % "\t".join(values))
                subs += [c for c in item if c.tag.startswith("METADATA-")]
        out.append("</%s>\r\n" % el.tag)
        if deep:
            for sub in subs:
                self.compact_metadata(sub, deep, out)

    # -- Search: SearchType, Class, Query, QueryType, Select, Limit, Offset, Count, Format, StandardNames
    def search(self, p):
        resource = Repository.find(self.repo.resources, p.get("searchtype"), 20203, "SearchType")[1]
        cls = Repository.find(resource["classes"], p.get("class"), 20203, "Class")[1]
        if p.get("querytype", "DMQL2").upper() not in ("DMQL", "DMQL2"):
            raise RetsError(20203, "Unsupported QueryType: " + p["querytype"])
        fmt = p.get("format", "COMPACT").split(":")[0].upper()
        if fmt not in ("COMPACT", "COMPACT-DECODED", "STANDARD-XML"):
            raise RetsError(20203, "Unsupported Format: " + fmt)
        standard = p.get("standardnames", "0") == "1"
        count = p.get("count", "0") or "0"
        if count not in ("0", "1", "2"):
            raise RetsError(20203, "Invalid Count: " + count)
        limit, offset = p.get("limit", "").strip(), p.get("offset", "").strip() or "1"
        if not (limit in ("", "NONE") or limit.isdigit()) or not offset.isdigit() or int(offset) < 1:
            raise RetsError(20203, "Invalid Limit or Offset: %s, %s" % (limit, offset))
        select = []
        for name in filter(None, (s.strip() for s in p.get("select", "").split(","))):
            f = cls.field(name, standard)
            if f is None:
                raise RetsError(20202, "Invalid Select: unknown field " + name)
            select.append(f)
        select = select or cls.fields
        if not p.get("query", "").strip():
            raise RetsError(20203, "Missing Query")
        test = Dmql(p["query"], cls, standard).parse()
        matched = [row for row in cls.rows if test(row)]
        page = matched[int(offset) - 1:]
        if not page:  # nothing in the data satisfies the query (from this offset on)
            raise RetsError(20201, "No Records Found")
        cap = [int(limit)] if limit.isdigit() else []
        cap += [self.args.max_rows] if self.args.max_rows > 0 else []
        rows = page[:min(cap)] if cap else page
        out = ['<COUNT Records="%d" />\r\n' % len(matched)] if count != "0" else []
        if count != "2":
            names = [f.standard if standard else f.system for f in select]
            if fmt == "STANDARD-XML":
                # A plain form of the standard XML payload: one element per record, named after
                # the class's StandardName, one child element per selected field, lookups decoded.
                # TaskRunner.SaveXmlFile stores this body as it comes.
                out.append("<REData>\r\n<REProperties>\r\n")
                for row in rows:
                    cells = "".join("<%s>%s</%s>" % (n, escape(f.decoded(row[f.system])), n) for n, f in zip(names, select))
                    out.append("<%s>%s</%s>\r\n" % (cls.standard, cells, cls.standard))
                out.append("</REProperties>\r\n</REData>\r\n")
            else:
                decode = fmt == "COMPACT-DECODED"
                out.append('<DELIMITER value="09" />\r\n<COLUMNS>\t%s\t</COLUMNS>\r\n' % "\t".join(names))
                for row in rows:
                    cells = [escape(f.decoded(row[f.system]) if decode else row[f.system]) for f in select]
                    out.append("<DATA>\t%s\t</DATA>\r\n" % "\t".join(cells))
            if len(rows) < len(page):
                out.append("<MAXROWS />\r\n")
        return 200, rets_doc(0, OK, "".join(out)), "text/xml", []

    # -- GetObject: Resource, Type, ID=key[:n[:n...]|:*|:0][,key...], Location=0|1
    def getobject(self, req, p):
        rname, resource = Repository.find(self.repo.resources, p.get("resource"), 20400, "Resource")
        otype, (mime, count_field) = Repository.find(resource["objects"], p.get("type"), 20401, "Type")
        location = p.get("location", "0") == "1"
        wanted = []   # (key, object id asked, object number or None when missing, (row, row number))
        for spec in filter(None, (s.strip() for s in p.get("id", "").split(","))):
            key, *ids = spec.split(":")
            found = self.repo.keys.get((rname, key))
            have = int(found[0].get(count_field) or 0) if found else 0
            for i in ids or ["0"]:  # '*' all objects, '0' (or none given) the preferred one, the first
                if i == "*":
                    wanted += [(key, str(n), n, found) for n in range(1, have + 1)] or [(key, i, None, found)]
                elif i.isdigit():
                    n = int(i) or 1
                    wanted.append((key, i, n if n <= have else None, found))
                else:
                    raise RetsError(20402, "Invalid Identifier: " + spec)
        if not wanted:
            raise RetsError(20402, "Invalid Identifier: " + p.get("id", ""))
        parts = []
        for key, asked, n, found in wanted:
            head = [("Content-ID", key), ("Object-ID", str(n) if n else asked)]
            if n is None:
                parts.append((head + [("Content-Type", "text/xml")], rets_doc(20403, "No Object Found").encode(), 20403))
            elif location:
                url = "%s/rets/photos/%s/%d.jpg" % (req.base_url(), key, n)
                parts.append((head + [("Content-Type", mime), ("Location", url)], b"", 0))
            else:
                head += [("Content-Type", mime), ("Description", "%s %d of %s" % (otype, n, found[0][count_field]))]
                parts.append((head, self.photo(found[1], n), 0))
        if all(code for *_, code in parts):
            raise RetsError(20403, "No Object Found")
        if len(parts) == 1:
            head, data, _ = parts[0]
            if location:  # no data: a RETS status body, the object's place in the Location header
                return 200, rets_doc(0, OK), "text/xml", [h for h in head if h[0] != "Content-Type"]
            return 200, data, mime, [h for h in head if h[0] != "Content-Type"]
        boundary = "rets.stand-in." + secrets.token_hex(8)
        body = b""
        for head, data, _ in parts:
            # MultipartPart.GetParts looks for CRLF + "--" + boundary, so the first delimiter
            # also gets its CRLF (an empty preamble).
            body += ("\r\n--%s\r\n" % boundary + "\r\n".join("%s: %s" % h for h in head) + "\r\n\r\n").encode() + data
        body += ("\r\n--%s--\r\n" % boundary).encode()
        return 200, body, 'multipart/parallel; boundary="%s"' % boundary, [("MIME-Version", "1.0")]

    def photo(self, row_number, n):
        with open(self.repo.photos[(row_number + n - 1) % len(self.repo.photos)], "rb") as fh:
            return fh.read()


# ---------------------------------------------------------------- HTTP authentication

class Auth:
    realm = "RETS stand-in"

    def __init__(self, user, password, mode):
        self.user, self.password, self.mode = user, password, mode
        self.nonces, self.opaque = set(), secrets.token_hex(8)

    def challenges(self):
        out = []
        if self.mode in ("both", "digest"):
            nonce = secrets.token_hex(16)
            self.nonces.add(nonce)
            out.append('Digest realm="%s", nonce="%s", opaque="%s", qop="auth", algorithm=MD5' % (self.realm, nonce, self.opaque))
        if self.mode in ("both", "basic"):
            out.append('Basic realm="%s"' % self.realm)
        return out

    def check(self, header, method, path):
        scheme, _, rest = (header or "").partition(" ")
        if scheme.lower() == "basic" and self.mode != "digest":
            try:
                user, _, password = base64.b64decode(rest.strip()).decode("latin-1").partition(":")
            except ValueError:
                return False
            return hmac.compare_digest(user, self.user) and hmac.compare_digest(password, self.password)
        if scheme.lower() != "digest" or self.mode == "basic":
            return False
        d = {k.lower(): a if a else b for k, a, b in re.findall(r'(\w+)\s*=\s*(?:"([^"]*)"|([^\s,]*))', rest)}
        if d.get("username") != self.user or d.get("realm") != self.realm or d.get("nonce") not in self.nonces:
            return False
        if urlsplit(d.get("uri", "")).path != urlsplit(path).path:
            return False
        md5 = lambda s: hashlib.md5(s.encode("latin-1")).hexdigest()
        ha1 = md5("%s:%s:%s" % (self.user, self.realm, self.password))
        algorithm = d.get("algorithm", "MD5").upper()
        if algorithm == "MD5-SESS":
            ha1 = md5("%s:%s:%s" % (ha1, d["nonce"], d.get("cnonce", "")))
        elif algorithm != "MD5":
            return False
        ha2 = md5("%s:%s" % (method, d["uri"]))
        if "qop" in d:  # RFC 2617 qop=auth
            if d["qop"] != "auth":
                return False
            expected = md5(":".join((ha1, d["nonce"], d.get("nc", ""), d.get("cnonce", ""), "auth", ha2)))
        else:  # RFC 2069 style, no qop
            expected = md5("%s:%s:%s" % (ha1, d["nonce"], ha2))
        return hmac.compare_digest(expected, d.get("response", ""))


# ---------------------------------------------------------------- HTTP server

class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"   # the client keeps connections alive
    server_version = "RetsStandIn/1.0"

    def do_GET(self):
        self.dispatch()

    def do_POST(self):
        self.dispatch()

    def log_message(self, fmt, *args):
        if self.server.rets.args.verbose:
            sys.stderr.write("%s %s\n" % (self.address_string(), fmt % args))

    def base_url(self):
        return "http://" + (self.headers.get("Host") or "127.0.0.1:%d" % self.server.server_address[1])

    def send(self, status, body, ctype, headers=(), version="RETS/1.7.2"):
        body = body.encode("ascii", "xmlcharrefreplace") if isinstance(body, str) else body
        self.send_response(status)
        for name, value in [("Content-Type", ctype), ("Content-Length", str(len(body))),
                            ("RETS-Version", version), ("Cache-Control", "private")] + list(headers):
            self.send_header(name, value)
        self.end_headers()
        self.wfile.write(body)

    def dispatch(self):
        rets = self.server.rets
        url = urlsplit(self.path)
        length = int(self.headers.get("Content-Length") or 0)
        form = self.rfile.read(length).decode("utf-8", "replace") if length else ""
        m = re.fullmatch(r"/rets/photos/([^/]+)/(\d+)\.jpg", url.path)
        if m:  # object locations handed out by GetObject Location=1: plain files, no login
            found = rets.repo.keys.get(("Property", m.group(1)))
            n, count_field = int(m.group(2)), rets.repo.resources["Property"]["objects"]["Photo"][1]
            if found and 1 <= n <= int(found[0][count_field] or 0):
                return self.send(200, rets.photo(found[1], n), "image/jpeg")
            return self.send(404, "Not Found\r\n", "text/plain")
        name = url.path.rstrip("/").rsplit("/", 1)[-1].lower()
        if not url.path.startswith("/rets/") or name not in ("login", "logout", "search", "getmetadata", "getobject"):
            return self.send(404, "Not Found\r\n", "text/plain")
        asked = self.headers.get("RETS-Version", "")
        version = asked if re.fullmatch(r"RETS/1\.\d+(\.\d+)?", asked) else "RETS/1.7.2"
        if not rets.auth.check(self.headers.get("Authorization"), self.command, self.path):
            return self.send(401, rets_doc(20037, "Client authentication failed: wrong or missing credentials"), "text/xml",
                             [("WWW-Authenticate", c) for c in rets.auth.challenges()], version)
        params = {}
        for k, v in parse_qsl(url.query, keep_blank_values=True) + parse_qsl(form, keep_blank_values=True):
            params[k.lower()] = v
        cookies = dict(c.strip().partition("=")[::2] for c in self.headers.get("Cookie", "").split(";") if "=" in c)
        sid = cookies.get("RETS-Session-ID")
        try:
            if name == "login":
                reply = rets.login(self, version)
            elif sid not in rets.sessions:
                raise RetsError(20701, "Not logged in: no live RETS-Session-ID cookie")
            elif name == "logout":
                reply = rets.logout(self, sid)
            elif name == "getmetadata":
                reply = rets.getmetadata(params)
            elif name == "search":
                reply = rets.search(params)
            else:
                reply = rets.getobject(self, params)
        except RetsError as e:
            reply = 200, rets_doc(e.code, e.text), "text/xml", []
        except Exception as e:  # a fault of the stand-in itself: say so instead of dropping the connection
            traceback.print_exc()
            reply = 500, rets_doc(20203, "Stand-in failure: %r" % e), "text/xml", []
        status, body, ctype, headers = reply
        self.send(status, body, ctype, headers, version)


def main():
    ap = argparse.ArgumentParser(description="RETS server stand-in (see the top comment of this file)")
    ap.add_argument("--port", type=int, default=6103)
    ap.add_argument("--user", default="demo")
    ap.add_argument("--password", default="demo")
    ap.add_argument("--auth", choices=("both", "basic", "digest"), default="both")
    ap.add_argument("--max-rows", type=int, default=0)
    ap.add_argument("--timeout-seconds", type=int, default=1800)
    ap.add_argument("--verbose", action="store_true")
    args = ap.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    server.daemon_threads = True
    server.rets = Rets(Repository(HERE), args)
    print("RETS stand-in listening on http://127.0.0.1:%d/rets/login" % server.server_address[1], flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
