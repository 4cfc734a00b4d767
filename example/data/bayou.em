; Example survey file: every record kind of the survey format.
SURVEY title="Bayou Example Survey" job=J-2024-07 date=2024-03-14 contractor="Delta Surveys" location="Bayou Teche" projection=1702 hdatum=NAD83 hepoch= units=USFT vdatum=NAVD88 vepoch=2004.65 haccuracy=0.1
COMMENT Sample survey written for the example host.
EQUIPMENT instrument="Total station" model=TS-16 serial=A123
CREW name="J. Doe"
CREW name="R. Roe"
WEATHER time=2024-03-14T09:30 temperature=68 humidity=70 pressure=30.1 clouds=Clear windspeed=5 winddirection=SE
BENCHMARK name=BM1 northing=500000 easting=3300000 documented=10.25 measured=10.27 vdatum=NAVD88 epoch=2004.65 condition=Good permanent=Y pid=AB1234 adjustment=0.02 description="Disk in concrete" fieldbook=FB12 page=3 date=2024-03-14 lmsl=0.5 mllw=-0.4 ntde=1983-2001
GAGE code=G01 name="Teche Gage" northing=500050 easting=3300050 date=2024-03-14T10:00 elevation=2.5 lmsl=0.45 mllw=-0.35 description="Staff gage" fieldbook=FB12 page=4 benchmark=BM1
XSECTION station=1000 altname=XS-1 startx=3300000 starty=500100 stopx=3300200 stopy=500100 baselinex=3300100 baseliney=500100 gridazimuth=90 geodeticazimuth=90.2 benchmark=BM1 date=2024-03-14 fieldbook=FB12 page=5 gage=G01 wse=2.5 wstime=2024-03-14T10:00 range=R1 description="Upstream section"
POINT id=1 tag=LB x=3300000 y=500100 z=8.1 station=0 code=TOB codedef="Top of bank" vadj=0 lateral=0 baseline=-100
POINT id=2 tag=CL x=3300100 y=500100 z=-4.2 station=100 code=CL codedef="Channel" vadj=0 lateral=0 baseline=0
POINT id=3 tag=RB x=3300200 y=500100 z=7.9 station=200 code=TOB codedef="Top of bank" vadj=0 lateral=0 baseline=100
PROFILE station=2000 altname=PR-1 startx=3300000 starty=500300 benchmark=BM1 date=2024-03-14 fieldbook=FB12 page=6 gage="Teche Gage" wse=2.4 wstime=2024-03-14T11:00 description="Centerline profile"
POINT id=10 tag=P1 x=3300000 y=500300 z=-3.5 station=0 code=CL
POINT id=11 tag=P2 x=3300100 y=500350 z=-3.9 station=112 code=CL
AREA altname=AR-1 benchmark=BM1 date=2024-03-15 fieldbook=FB12 page=7 gage=G01 wse=2.3 wstime=2024-03-15T09:00 description="Dredge area"
POINT id=20 x=3300300 y=500000 z=-5
POINT id=21 x=3300500 y=500000 z=-5.2
POINT id=22 x=3300500 y=500200 z=-5.1
POINT id=23 x=3300300 y=500200 z=-4.9
RING level=1
POINT id=30 x=3300350 y=500050 z=-3
POINT id=31 x=3300400 y=500050 z=-3.1
POINT id=32 x=3300400 y=500100 z=-3.2
SHOT id=40 tag=PILE x=3300600 y=500400 z=6.5 code=PL codedef="Piling" vadj=0 benchmark=BM1 date=2024-03-15 fieldbook=FB12 page=8 gage=G01 wse=2.3 wstime=2024-03-15T09:30 description="Old piling"
