#!/usr/bin/env python3
"""Replacement for the web services that TelriRix reads (a stand-in, not the real servers).

Both programs reach it through the defaultProxy of their .config, so each request names its own
host and path. Answers come from the files in data/, in the formats that the programs parse. Dates
in those files are written for BASE and moved to today: calendar events by whole days, feed items
by the time since BASE. A POST to the feedback address is appended to feedback.txt.

    python3 stubs/service/serve.py [--port 8642] [--newer]

--newer answers the version check with a version newer than the program's (1.0.0.0).
"""
import argparse
import datetime as dt
import email.utils
import http.server
import os
import html
import re
import xml.etree.ElementTree as ET
from urllib.parse import urlsplit

HERE = os.path.dirname(os.path.abspath(__file__))
DATA = os.path.join(HERE, "data")
BASE = dt.datetime(2026, 12, 25, 12, 0, tzinfo=dt.timezone.utc)
KST = dt.timezone(dt.timedelta(hours=9))

XML_FILES = {
    ("calendar-service.example", "/telririx/services/gettlfeatured"): "featured.xml",
    ("sccalendar.example", "/telririx/services/gettlonline"): "online.xml",
    ("sccalendar.example", "/telririx/services/getbrandnewcachedxml"): "streams.xml",
    ("streamcalendar.example", "/telririx/services/getbrandnewcachedxml"): "streams.xml",
    ("twitter.com", "/statuses/user_timeline/sccalendar.rss"): "tweets.rss",
    ("teamliquid.net", "/rss/news.xml"): "news.rss",
    ("gdata.youtube.com", "/feeds/base/users/sccalendar/uploads"): "videos.atom",
}
PAGE_HOSTS = ("sccalendar.example", "streamcalendar.example", "player-host.example", "updates.example")


def read(name):
    with open(os.path.join(DATA, name), encoding="utf-8") as f:
        return f.read()


def calendar():
    """Moves every event by the days from BASE to today in Korea and regroups them by day."""
    shift = dt.datetime.now(KST).date() - BASE.astimezone(KST).date()
    root = ET.fromstring(read("calendar.xml"))
    days = {}
    for month in root.findall("month"):
        for day in month.findall("day"):
            date = dt.date(int(month.get("year")), int(month.get("num")), int(day.get("num"))) + shift
            days.setdefault(date, []).extend(day.findall("event"))
    out = ET.Element("calendar")
    months = {}
    for date in sorted(days):
        key = (date.year, date.month)
        if key not in months:
            months[key] = ET.SubElement(out, "month", year=str(date.year), num=str(date.month))
        ET.SubElement(months[key], "day", num=str(date.day)).extend(days[date])
    return ET.tostring(out, encoding="unicode")


def move_feed_dates(text):
    """Moves each RSS pubDate and Atom published/updated date by the time since BASE."""
    shift = dt.datetime.now(dt.timezone.utc) - BASE

    def rss(m):
        when = email.utils.parsedate_to_datetime(m.group(2)) + shift
        return m.group(1) + email.utils.format_datetime(when, usegmt=True) + m.group(3)

    def atom(m):
        when = dt.datetime.fromisoformat(m.group(2).replace("Z", "+00:00")) + shift
        return m.group(1) + when.strftime("%Y-%m-%dT%H:%M:%SZ") + m.group(3)

    text = re.sub(r"(<pubDate>)([^<]+)(</pubDate>)", rss, text)
    return re.sub(r"(<(?:published|updated)>)([^<]+)(</(?:published|updated)>)", atom, text)


class Handler(http.server.BaseHTTPRequestHandler):
    newer = False

    def target(self):
        url = urlsplit(self.path)
        host = (url.hostname or self.headers.get("Host", "").split(":")[0]).lower()
        return (host[4:] if host.startswith("www.") else host), url.path, url.query

    def answer(self, code, body, kind):
        data = body.encode("utf-8")
        self.send_response(code)
        self.send_header("Content-Type", kind + "; charset=utf-8")
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        host, path, query = self.target()
        if (host, path) == ("teamliquid.net", "/calendar/xml/calendar.xml"):
            return self.answer(200, calendar(), "text/xml")
        if (host, path) == ("calendar-service.example", "/telririx/version.xml"):
            return self.answer(200, read("version-newer.xml" if self.newer else "version.xml"), "text/xml")
        if (host, path) in XML_FILES:
            return self.answer(200, move_feed_dates(read(XML_FILES[host, path])), "text/xml")
        if host in PAGE_HOSTS:
            page = read("page.html").replace("{path}", html.escape(path)).replace("{query}", html.escape(query))
            return self.answer(200, page, "text/html")
        self.answer(404, "not served here", "text/plain")

    def do_POST(self):
        host, path, _ = self.target()
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode("utf-8", "replace")
        if (host, path) != ("feedback.example", "/telririx/services/Feedback"):
            return self.answer(404, "not served here", "text/plain")
        with open(os.path.join(HERE, "feedback.txt"), "a", encoding="utf-8") as f:
            f.write(dt.datetime.now().isoformat(timespec="seconds") + " " + body + "\n")
        self.answer(200, "OK", "text/plain")


def main():
    parser = argparse.ArgumentParser(description=__doc__.splitlines()[0])
    parser.add_argument("--port", type=int, default=8642)
    parser.add_argument("--newer", action="store_true")
    args = parser.parse_args()
    Handler.newer = args.newer
    print("serving on port %d" % args.port)
    http.server.ThreadingHTTPServer(("", args.port), Handler).serve_forever()


if __name__ == "__main__":
    main()
